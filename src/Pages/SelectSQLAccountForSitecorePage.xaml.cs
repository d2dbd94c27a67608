namespace FenraLia.Pages {
  using System.Windows.Navigation;

  /// <summary>
  /// Interaction logic for SelectSQLAccountForSitecorePage.xaml
  /// </summary>
  public partial class SelectSQLAccountForSitecorePage : PageFunction<string>
  {
    public SelectSQLAccountForSitecorePage()
    {
      // InitializeComponent builds the authentication choices and account fields from XAML.
      this.InitializeComponent();
    }
  }
}
