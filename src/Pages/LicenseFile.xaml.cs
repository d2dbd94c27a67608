using System.Windows.Navigation;
using FenraLia.Constants;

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
    }
}
