using System.Windows.Controls;
using System.Windows.Navigation;

namespace FenraLia.Pages
{
    /// <summary>
    /// Interaction logic for LicenseAgreement.xaml
    /// </summary>
    public partial class LicenseAgreement : PageFunction<bool>
    {
        /// <summary>
        /// The result type is bool here, while the other wizard pages return strings.
        /// </summary>
        public LicenseAgreement()
        {
            InitializeComponent();
        }
    }
}
