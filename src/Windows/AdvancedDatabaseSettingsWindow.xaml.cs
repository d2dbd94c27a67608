/*
 * Code-behind for the advanced database settings dialog. The constructor collects the page's
 * controls, passes them with the OK button to ValidationUtil.Validate, and ticks the
 * connection-test box unless TestConnection is false. Fields are filled from
 * RuntimeParameters.ParametersTable when the page initializes and written back by GatherPageInfo
 * on OK; Cancel closes without gathering.
 */
using System.Collections.Generic;
using System.Windows;

using FenraLia.Constants;
using FenraLia.RuntimeInfo;
using FenraLia.Utils;
using FenraLia.Core.Tools.ControlTool;

namespace FenraLia.Windows
{
  public partial class AdvancedDatabaseSettingsWindow
  {
    private List<object> controls;

    public AdvancedDatabaseSettingsWindow()
    {
      this.InitializeComponent();
      this.Title = RuntimeParameters.GetStringParameter("mainWindow.Title");
      // The connection is tested unless it was turned off.
      this.VerifyConnectionCheckBox.IsChecked = RuntimeParameters.GetBoolParameter(PublicConstants.TestConnection) != false;

      this.controls = ControlParser.GetPageControlsAndResources(this.advancedSettingsPage);
      ValidationUtil.Validate(this.controls, this.okButton);
    }

    private void okButton_Click(object sender, RoutedEventArgs e)
    {
      FrameworkElementUtil.GatherPageInfo(this.Controls);

      this.Close();
    }

    private void cancelButton_Click(object sender, RoutedEventArgs e)
    {
      this.Close();
    }

    private void advancedSettingsPage_Initialized(object sender, System.EventArgs e)
    {
      FrameworkElementUtil.FillFieldsNextPage(this.Controls, RuntimeParameters.ParametersTable);
    }

    /// <summary>
    /// The list is built lazily because the page's Initialized event can fire inside
    /// InitializeComponent, before the constructor assigns the field.
    /// </summary>
    protected List<object> Controls
    {
      get
      {
        return this.controls ?? (this.controls = ControlParser.GetPageControlsAndResources(this.advancedSettingsPage));
      }
    }

    private void CheckBox_Click(object sender, RoutedEventArgs e)
    {
      // Stores the check box state under TEST_CONNECTION on every click, whether or not the dialog
      // later ends with OK.
      RuntimeParameters.AddParameter(new RuntimeParameter("TEST_CONNECTION", VerifyConnectionCheckBox.IsChecked));
    }
  }
}
