namespace FenraLia.Pages {
  using System.Windows.Navigation;

  /// <summary>
  /// Interaction logic for DomainAccountPage.xaml
  /// </summary>
  public partial class DomainAccountPage : PageFunction<string>
  {
    public DomainAccountPage() {
      // InitializeComponent builds the domain, user and password fields from XAML.
      InitializeComponent();
    }
  }
}
