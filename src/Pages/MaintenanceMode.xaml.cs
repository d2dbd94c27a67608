namespace FenraLia.Pages
{
  using System.Windows.Controls;

  /// <summary>
  /// Interaction logic for MaintenanceMode.xaml
  /// </summary>
  public partial class MaintenanceMode : Page
  {
    public MaintenanceMode()
    {
      // InitializeComponent loads the XAML; this page declares no named controls.
      this.InitializeComponent();
    }
  }
}
