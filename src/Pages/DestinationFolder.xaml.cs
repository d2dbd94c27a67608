namespace FenraLia.Pages {
  using System.Windows.Navigation;

  /// <summary>
  /// Interaction logic for DestinationFolder.xaml
  /// </summary>
  public partial class DestinationFolder : PageFunction<string> {
    public DestinationFolder() {
      // InitializeComponent builds the destination and database folder fields from XAML.
      InitializeComponent();
    }
  }
}
