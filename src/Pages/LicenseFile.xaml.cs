using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using FenraLia.Constants;
using FenraLia.Controls;
using Microsoft.Win32;

namespace FenraLia.Pages
{
    /// <summary>
    /// Interaction logic for LicenseFile.xaml
    /// </summary>
    public partial class LicenseFile : PageFunction<string>
    {
        /// <summary>
        /// browseButton and licenseFilePath are only assigned once InitializeComponent runs.
        /// </summary>
        public LicenseFile()
        {
            InitializeComponent();
        }

        private void browseButton_Click(object sender, RoutedEventArgs e)
        {
            var fileDialog = new OpenFileDialog { Filter = "License files (*.xml)|*.xml|All files (*.*)|*.*" };
            if (fileDialog.ShowDialog() == true)
            {
                this.licenseFilePath.Text = fileDialog.FileName;
            }
        }

        private void licenseFilePath_TextChanged(object sender, TextChangedEventArgs e)
        {
            // A resource can't bind to an element by name, so the license follows the path here.
            ((LicenseControl)this.Resources["license"]).LicensePath = this.licenseFilePath.Text;
        }
    }
}
