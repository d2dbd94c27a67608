/*
 * Supplies a routed command that opens the advanced IIS settings window. When the window is
 * accepted, the resulting settings are shown on the IIS configuration page. The handler gathers
 * the sender page's info before opening the window and refreshes the page only after it closes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FenraLia.Constants;
using FenraLia.Core.Intefaces;
using FenraLia.Core.Tools.ControlTool;
using FenraLia.Pages;
using FenraLia.RuntimeInfo;
using FenraLia.Utils;
using FenraLia.Windows;

namespace FenraLia.Commands
{
  public class OpenAdvancedIISSettingsCommand : ICommandBase
  {
    #region Private fields

    /// <summary>
    /// Single instance created in the static constructor and returned by OpenIISSettings.
    /// </summary>
    private static readonly RoutedUICommand openIISSettings;

    #endregion
    #region Public fields

    static OpenAdvancedIISSettingsCommand()
    {
      openIISSettings = new RoutedUICommand("Open IIS advanced settings", "OpenAdvancedIISSettings", typeof(OpenAdvancedIISSettingsCommand));
    }


    /// <summary>
    /// Creates new instance of UI command
    /// </summary>
    public static RoutedUICommand OpenIISSettings
    {
      get
      {
        return openIISSettings;
      }
    }

    #endregion
    #region Command events

    /// <summary>
    /// Command to open advanced IIS settings dialog
    /// </summary>
    /// <param name="sender">Sender element</param>
    /// <param name="e"></param>
    public static void OpenIISSettingsExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      var pageInfo = ControlParser.GetPageControlsAndResources(sender as FrameworkElement);
      FrameworkElementUtil.GatherPageInfo(pageInfo, false);

      var iisDialog = new AdvancedIISSettingsWindow();
      bool? res = iisDialog.ShowDialog();

      // Only an OK result (true) updates the page; a cancelled or closed window (false or null)
      // leaves it untouched.
      if (res.HasValue && res.Value)
      {
        var iisConfiguration = sender as IISConfiguration;
        // The update needs the sender to be the IISConfiguration page itself; any other sender
        // changes nothing.
        if (iisConfiguration == null)
        {
          return;
        }

        // The flag is set before the list is filled from RuntimeParametersHelper and shown.
        RuntimeParametersHelper.HasIisControlInfo = true;
        iisConfiguration.advancedIisSettings.Visibility = Visibility.Visible;
        iisConfiguration.advancedIisSettings.Items = RuntimeParametersHelper.GetIISConfigurationInfo();
      }
    }


    public static void OpenIISSettingsCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      // Always enabled.
      e.CanExecute = true;
    }

    #endregion
    #region Implementation of ICommandBase

    public void BindCommand(UIElement element)
    {
      element.CommandBindings.Add(new CommandBinding(OpenIISSettings,
                                                               OpenIISSettingsExecuted,
                                                               OpenIISSettingsCanExecute));
    }

    #endregion
  }
}
