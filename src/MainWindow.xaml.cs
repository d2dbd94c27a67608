using System;
using System.IO;
using System.Windows;
using FenraLia.Constants;
using FenraLia.Core.Parcers;
using FenraLia.Core.TraceListener;
using FenraLia.RuntimeInfo;
using FenraLia.Utils;

namespace FenraLia
{
  /// <summary>
  /// The wizard's window: a frame for the pages and the navigation buttons.
  /// </summary>
  public partial class MainWindow : Window
  {
    public MainWindow()
    {
      this.InitializeComponent();
      LogFileListener.Attach();

      // The update flow is chosen when the patch that UpdateInstallationString installs is here.
      string config = File.Exists(Path.Combine(Environment.CurrentDirectory, "patch.msp")) ? "Config/Update.xml" : "Config/Install.xml";
      // The log file is set before the config is read, so what the start reports is kept.
      string logFile = PageParser.GetParameter(ResourceTextProvider.GetResourceFileText(config), PublicConstants.LogFile) as string;
      if (!string.IsNullOrEmpty(logFile))
      {
        RuntimeParameters.LogFile = logFile;
      }

      var navigationManager = new NavigationManager.NavigationManager(this.frame.NavigationService, config);
      navigationManager.NextButton = this.nextButton;
      navigationManager.BackButton = this.backButton;
      navigationManager.InstallButton = this.installButton;
      navigationManager.CancelButton = this.cancelButton;

      string historyFile = RuntimeParameters.GetStringParameter(PublicConstants.HistoryFile);
      if (!string.IsNullOrEmpty(historyFile))
      {
        RuntimeParameters.HistoryFile = historyFile;
      }

      string msiDatabaseName = RuntimeParameters.GetStringParameter(PublicConstants.MsiDatabaseName);
      if (!string.IsNullOrEmpty(msiDatabaseName))
      {
        RuntimeParameters.MsiDatabaseName = msiDatabaseName;
      }

      this.Title = RuntimeParameters.GetStringParameter(PublicConstants.MainWindowTitle);
      navigationManager.PageParser.HideWindow += (sender, e) => this.Hide();
      navigationManager.PageParser.CloseWindow += this.PageParser_CloseWindow;
    }

    private void PageParser_CloseWindow(object sender, EventArgs e)
    {
      if (RuntimeParameters.CloseTargetWindow)
      {
        this.Close();
      }
      else
      {
        this.Show();
      }
    }

    private void cancelButton_Click(object sender, RoutedEventArgs e)
    {
      this.Close();
    }
  }
}
