/*
 * Code-behind for the advanced IIS dialog, following the same cycle: collect the controls and
 * validate them against OK. Fields are filled from RuntimeParameters.ParametersTable when the page
 * initializes and gathered back on OK, which sets DialogResult to true. Initialization also shows
 * a warning text when IisUtil reports IIS 7 without ASP.NET, and sets the NetVersion parameter to
 * "4".
 */
using System.Collections.Generic;
using System.Windows;
using FenraLia.RuntimeInfo;
using FenraLia.Utils;
using FenraLia.Constants;

using Microsoft.Web.Administration;
using FenraLia.Core.Tools.ControlTool;
namespace FenraLia.Windows
{

    /// <summary>
    /// Interaction logic for AdvancedIISSettingsWindow.xaml
    /// </summary>
    public partial class AdvancedIISSettingsWindow : Window
    {
        private List<object> controls;

        public AdvancedIISSettingsWindow()
        {
            InitializeComponent();
            this.Title = RuntimeParameters.GetStringParameter("mainWindow.Title");

            this.controls = ControlParser.GetPageControlsAndResources(this.advancedSettingsPage);
            ValidationUtil.Validate(this.controls, this.okButton);
        }
        /// <summary>
        /// The list is lazy so that advancedSettingsPage_Initialized, which can fire inside
        /// InitializeComponent, gets a list before the constructor assigns one.
        /// </summary>
        protected List<object> Controls
        {
            get
            {
                return this.controls ?? (this.controls = ControlParser.GetPageControlsAndResources(this.advancedSettingsPage));
            }
        }

        protected override void OnInitialized(System.EventArgs e)
        {
            base.OnInitialized(e);
            if (IisUtil.IsIis7 && !IisUtil.IsAspNetInstalled)
            {
                this.aspNetWarningText.Visibility = System.Windows.Visibility.Visible;
            }
            // NetVersion is set to "4" on every initialization, whatever the user later picks in
            // the fields.
            RuntimeParameters.UpdateParameterValue(PublicConstants.NetVersion, "4");
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            FrameworkElementUtil.GatherPageInfo(this.Controls);
            this.DialogResult = true;
            Close();
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        private void advancedSettingsPage_Initialized(object sender, System.EventArgs e)
        {
            FrameworkElementUtil.FillFieldsNextPage(this.Controls, RuntimeParameters.ParametersTable);
        }
    }
}
