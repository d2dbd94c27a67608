/*
 * Sets up the IIS settings page. The constructor wires the Advanced command to this page and fills
 * the advanced list when runtime info is present. On initialization the page stores a flag if any
 * ASP.NET version starting with "4" is installed. It sets the .NET version to "4" only when none
 * is stored yet.
 */
using System;
using System.Linq;
using System.Windows.Navigation;
using FenraLia.Commands;
using FenraLia.Constants;
using FenraLia.RuntimeInfo;
using FenraLia.Utils;

namespace FenraLia.Pages
{
    /// <summary>
    /// Interaction logic for IISConfiguration.xaml
    /// </summary>
    public partial class IISConfiguration : PageFunction<string>
    {
        public IISConfiguration()
        {
            InitializeComponent();
            // The Advanced button's command shows its result on this page.
            new OpenAdvancedIISSettingsCommand().BindCommand(this);
            // Without IIS control info, the advanced list keeps whatever the markup gave it.
            if (RuntimeParametersHelper.HasIisControlInfo)
            {
                this.advancedIisSettings.Items = RuntimeParametersHelper.GetIISConfigurationInfo();
            }
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // A version string "4.0" matches here, while "2.0" does not.
            bool hasNet4 = IisUtil.AspNetInstalledVersions.Any(x => x.StartsWith("4"));
            if (hasNet4)
            {
                RuntimeParameters.AddParameter(new RuntimeParameter(PublicConstants.Net4Installed, 1, string.Empty, false));
            }
            var netVersion = RuntimeParameters.GetStringParameter(PublicConstants.NetVersion);
            // A stored .NET version is never overwritten; the default applies only when it is
            // missing.
            if (netVersion == null && hasNet4)
            {
                RuntimeParameters.AddParameter(new RuntimeParameter(PublicConstants.NetVersion, "4", string.Empty, true));
            }
        }
    }
}
