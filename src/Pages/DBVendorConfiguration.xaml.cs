namespace FenraLia.Pages
{
  using System.Windows.Navigation;

  /// <summary>
  /// Interaction logic for DBVendorConfiguration.xaml
  /// </summary>
  public partial class DBVendorConfiguration : PageFunction<string>
  {
    public DBVendorConfiguration()
    {
      // InitializeComponent builds the database vendor combo box from XAML.
      this.InitializeComponent();
    }    
  }
}
