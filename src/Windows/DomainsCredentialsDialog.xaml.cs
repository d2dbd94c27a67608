using System.Windows;
using System.Windows.Controls;

namespace FenraLia.Windows
{
    /// <summary>
    /// Interaction logic for DomainsCredentialsDialog.xaml
    /// </summary>
    public partial class DomainsCredentialsDialog
    {
        public DomainsCredentialsDialog()
        {
            InitializeComponent();
        }

        private void cancelBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void okBtn_Click(object sender, RoutedEventArgs e)
        {
            // Closes the dialog and makes ShowDialog return true.
            this.DialogResult = true;
        }


        /// <summary>
        /// User and Password follow the fields on every edit and are kept after Cancel too; only
        /// OK makes ShowDialog return true.
        /// </summary>
        public string User { get; set; }

        public string Password { get; set; }

        private void userText_TextChanged(object sender, TextChangedEventArgs e)
        {
            User = userText.Text;
        }

        private void passwordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            Password = passwordBox.Password;
        }
    }
}
