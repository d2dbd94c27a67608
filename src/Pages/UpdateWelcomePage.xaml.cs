namespace FenraLia.Pages {
  using System.Windows.Controls;

  /// <summary>
  /// Interaction logic for UpdateWelcomePage.xaml
  /// </summary>
  public partial class UpdateWelcomePage : Page {
    public UpdateWelcomePage() {
      // InitializeComponent loads the XAML; this page declares no named controls.
      InitializeComponent();
    }
  }
}
