namespace FenraLia.Pages
{
  using System.Windows.Navigation;
  using FenraLia.Commands;

  /// <summary>
  /// Interaction logic for DBVendorConfiguration.xaml
  /// </summary>
  public partial class DBVendorConfiguration : PageFunction<string>
  {
    public DBVendorConfiguration()
    {
      // InitializeComponent builds the database vendor combo box from XAML.
      this.InitializeComponent();
      // The grid's Advanced button raises the command up to this page, whose fields it gathers.
      new OpenAdvancedDatabaseSettingsCommand().BindCommand(this);
    }    
  }
}
