/*
 * A page whose browse button opens SearchAccountDialog and copies the chosen domain user into
 * accountTextBox.
 */
namespace FenraLia.Pages {
  using System.Windows;
  using System.Windows.Navigation;
  using FenraLia.Windows;

  /// <summary>
  /// Interaction logic for SelectSQLAccountForSitecorePage.xaml
  /// </summary>
  public partial class SelectSQLAccountForSitecorePage : PageFunction<string>
  {
    public SelectSQLAccountForSitecorePage()
    {
      this.InitializeComponent();
    }

    private void browseBtn_Click(object sender, RoutedEventArgs e)
    {
      var searchDialog = new SearchAccountDialog();
      searchDialog.ShowDialog();
      // A null or empty DomainUser leaves the text box's existing text unchanged.
      if (!string.IsNullOrEmpty(searchDialog.DomainUser))
      {
        this.accountTextBox.Text = searchDialog.DomainUser;
      }
    }
  }
}
