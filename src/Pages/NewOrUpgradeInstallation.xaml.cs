/*
 * Code-behind with no logic beyond loading its markup in the constructor; completing the page
 * returns a string to its caller.
 */
using System.Windows.Controls;
using System.Windows.Navigation;
using FenraLia.Constants;
using FenraLia.RuntimeInfo;
using FenraLia.Utils;

namespace FenraLia.Pages
{
    /// <summary>
    /// Interaction logic for NewOrUpgradeInstallation.xaml
    /// </summary>
    public partial class NewOrUpgradeInstallation : PageFunction<string>
    {
        public NewOrUpgradeInstallation()
        {
            InitializeComponent();
        }
    }
}
