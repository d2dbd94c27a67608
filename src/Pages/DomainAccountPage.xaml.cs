/*
 * Lets the user check a domain account entered on the page: the domain, user name and the password
 * from the PasswordBox inside passwordDecorator go to ADUtil.Authenticate, and a message box
 * reports the result.
 */
namespace FenraLia.Pages {
  using System;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Navigation;
  using FenraLia.RuntimeInfo;
  using FenraLia.Utils;

  /// <summary>
  /// Interaction logic for DomainAccountPage.xaml
  /// </summary>
  public partial class DomainAccountPage : PageFunction<string>
  {
    public DomainAccountPage() {
      InitializeComponent();
    }

    private void ValidateButton_Click(object sender, RoutedEventArgs e) {
      bool valid = false;
      try {
        // Any failure in the call, including the password cast, goes to RuntimeExceptions and
        // leaves valid false.
        valid = ADUtil.Authenticate(this.domain.Text, this.domainUser.Text, ((PasswordBox)this.passwordDecorator.Child).Password);
      }
      catch (Exception ex) {
        // A misspelt or unreachable domain fails to bind; the account counts as invalid.
        RuntimeExceptions.RaiseException(this, ex);
      }
      MessageBox.Show(
        ResourcesUtil.GetResourceValue(valid ? "DomainAccountValidMessage" : "DomainAccountInvalidMessage"),
        RuntimeParameters.GetStringParameter("PRODUCTNAME"),
        MessageBoxButton.OK,
        valid ? MessageBoxImage.Information : MessageBoxImage.Hand);
    }
  }
}
