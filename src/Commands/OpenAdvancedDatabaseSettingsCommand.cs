/*
 * Supplies a routed command that opens the advanced database settings window. BindCommand attaches
 * its handlers to an element. When the command runs, the handler first gathers the sender page's
 * controls and resources, then shows the window modally.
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
  public class OpenAdvancedDatabaseSettingsCommand : ICommandBase
  {
    #region Private fields

    /// <summary>
    /// Built once in the static constructor and shared by every binding through the OpenDbSettings
    /// property.
    /// </summary>
    private static readonly RoutedUICommand openDbSettings;

    #endregion
    #region Public fields

    static OpenAdvancedDatabaseSettingsCommand()
    {
      openDbSettings = new RoutedUICommand("Open database advanced settings", "OpenAdvancedDatabaseSettings", typeof(OpenAdvancedDatabaseSettingsCommand));
    }


    /// <summary>
    /// Creates new instance of UI command
    /// </summary>
    public static RoutedUICommand OpenDbSettings
    {
      get
      {
        return openDbSettings;
      }
    }

    #endregion
    #region Command events

    /// <summary>
    /// Command to open advanced database settings dialog
    /// </summary>
    /// <param name="sender">Sender element</param>
    /// <param name="e"></param>
    public static void OpenDbSettingsExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      // Gathering runs before the modal window opens; a sender that is not a FrameworkElement is
      // passed on as null.
      var pageInfo = ControlParser.GetPageControlsAndResources(sender as FrameworkElement);
      FrameworkElementUtil.GatherPageInfo(pageInfo, false);

      var databaseDialog = new AdvancedDatabaseSettingsWindow();
      // The dialog result is not read, so the page is left as it is.
      databaseDialog.ShowDialog();
    }


    public static void OpenDbSettingsCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      // The command is always enabled.
      e.CanExecute = true;
    }

    #endregion
    #region Implementation of ICommandBase

    public void BindCommand(UIElement element)
    {
      element.CommandBindings.Add(new CommandBinding(OpenDbSettings,
                                                               OpenDbSettingsExecuted,
                                                               OpenDbSettingsCanExecute));
    }

    #endregion
  }
}
