using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FenraLia.Constants;
using FenraLia.Core.Intefaces;
using FenraLia.RuntimeInfo;
using FenraLia.Utils;
using Forms = System.Windows.Forms;

namespace FenraLia.Commands
{
  /// <summary>
  /// Folder picker bound to a TextBlock or TextBox. The chosen folder replaces the control's text.
  /// </summary>
  public class OpenDatabaseDirectoryCommand : ICommandBase
  {
    #region Private fields

    private static readonly RoutedUICommand openDirectory;

    #endregion
    #region Public fields

    static OpenDatabaseDirectoryCommand()
    {
      openDirectory = new RoutedUICommand("Open Directory", "OpenDirectory", typeof(OpenDatabaseDirectoryCommand));
    }


    /// <summary>
    /// Creates new instance of UI command
    /// </summary>
    public static RoutedUICommand OpenDirectory
    {
      get
      {
        return openDirectory;
      }
    }

    #endregion
    #region Command events

    /// <summary>
    /// Command to open directory browser dialog
    /// </summary>
    /// <param name="sender">Sender element</param>
    /// <param name="e"></param>
    public static void OpenDirectory_Executed(object sender, ExecutedRoutedEventArgs e)
    {
      var folderBrowser = new Forms.FolderBrowserDialog();

      // Any other sender does nothing.
      TextBlock textBlock = sender as TextBlock;
      TextBox textBox = sender as TextBox;
      if (textBlock == null && textBox == null)
      {
        return;
      }


      string path = textBlock != null ? textBlock.Text : textBox.Text;

      // A rooted path that does not exist is cut back to its parent folder, so "C:\Data\New"
      // opens at "C:\Data". Only one level is removed.
      if (path != null && !Directory.Exists(path) && Path.IsPathRooted(path))
      {
        path = Path.GetDirectoryName(path);
      }

      if (!string.IsNullOrEmpty(path) && Path.IsPathRooted(path))
      {
        folderBrowser.SelectedPath = path;
      }
      folderBrowser.Description = ResourcesUtil.GetResourceValue("OpenDirectoryTitleText") ?? "Select appropriate directory for installation";
      if (folderBrowser.ShowDialog() != Forms.DialogResult.OK)
      {
        return;
      }

      if (textBox != null)
      {
        // Compares the parent of the old text, case-insensitively, with the choice. For example,
        // old text "C:\Db\Files" gives "C:\Db". If they differ, the stored MDF and LDF folders are
        // removed.
        // An empty box has no old folder.
        var oldPath = string.IsNullOrEmpty(textBox.Text) ? null : Path.GetDirectoryName(textBox.Text);

        if (!string.IsNullOrEmpty(oldPath) && oldPath.ToLower() != folderBrowser.SelectedPath.ToLower())
        {
          RuntimeParameters.RemoveParameter(PublicConstants.MdfFilesFolder);
          RuntimeParameters.RemoveParameter(PublicConstants.LdfFilesFolder);
        }

        textBox.Text = folderBrowser.SelectedPath;
        return;
      }
      textBlock.Text = folderBrowser.SelectedPath;

    }


    public static void OpenDirectory_CanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = true;
    }

    #endregion
    #region Implementation of ICommandBase

    public void BindCommand(UIElement page)
    {
      page.CommandBindings.Add(new CommandBinding(OpenDirectory,
                                                               OpenDirectory_Executed,
                                                               OpenDirectory_CanExecute));
    }

    #endregion
  }
}
