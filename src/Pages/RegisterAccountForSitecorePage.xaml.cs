namespace FenraLia.Pages
{
  using System.Windows.Navigation;

  /// <summary>
  /// Interaction logic for RegisterAccountForSitecorePage.xaml
  /// </summary>
  public partial class RegisterAccountForSitecorePage : PageFunction<string>
  {
    public RegisterAccountForSitecorePage()
    {
      // InitializeComponent builds the security choice list and password box from XAML.
      InitializeComponent();
    }
  }
}
