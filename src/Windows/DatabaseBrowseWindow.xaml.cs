/*
 * A dialog that lists server names and reports the one the user picks through the SelectedValue
 * event. The list is a static field shared by every instance. The constructor shows whatever an
 * earlier refresh left there, trimmed to local names when the PublicConstants.ClientOnlyMode
 * parameter is empty. Refresh refills it from SQLUtil.GetServers on a BackgroundWorker, and
 * completion rebinds it sorted by lowercased name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using FenraLia.Constants;
using FenraLia.RuntimeInfo;
using FenraLia.Utils;

namespace FenraLia.Windows
{
    /// <summary>
    /// Interaction logic for DatabaseBrowseWindow.xaml
    /// </summary>
    public partial class DatabaseBrowseWindow
    {

        /// <summary>
        /// Because this is static, the constructor's filter reassigns it, so the stored list also
        /// shrinks for later windows.
        /// </summary>
        private static List<string> servers = new List<string>();
        private readonly BackgroundWorker backgroundWorker = new BackgroundWorker();

        public event DependencyPropertyChangedEventHandler SelectedValue;

        public DatabaseBrowseWindow()
        {
            this.InitializeComponent();
            if (string.IsNullOrEmpty(RuntimeParameters.GetStringParameter(PublicConstants.ClientOnlyMode)))
            {
                // Example: on machine SRV1, "(local)\SQL" and "SRV1\A" stay while "OTHER\B" is
                // dropped. Only the "(local)" test ignores case; the machine-name and ".\" tests
                // use StartsWith's default case-sensitive comparison.
                servers = servers.Where(x => x.StartsWith("(local)", StringComparison.CurrentCultureIgnoreCase) || x.StartsWith(Environment.MachineName) || x.StartsWith(".\\")).ToList();
            }
            if (servers.Count > 0)
            {
                this.listBox.ItemsSource = servers.OrderBy(x => x.ToLower());
            }
            this.backgroundWorker.DoWork += this.backgroundWorker_DoWork;
            this.backgroundWorker.RunWorkerCompleted += this.backgroundWorker_RunWorkerCompleted;
        }

        private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.progressBar.Visibility = Visibility.Hidden;
            this.refreshButton.IsEnabled = true;
            if (servers != null && servers.Count > 0)
            {
                this.listBox.ItemsSource = servers.OrderBy(x => x.ToLower());
            }
        }

        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread and only writes the static list. Controls are touched in
            // RunWorkerCompleted, which BackgroundWorker raises on the UI thread.
            servers = SQLUtil.GetServers(string.IsNullOrEmpty(RuntimeParameters.GetStringParameter("SC_CLIENTONLY")));
        }

        private void Button_OK(object sender, RoutedEventArgs e)
        {
            this.SaveSelectedValue();
            this.Close();
        }

        private void SaveSelectedValue()
        {
            if (this.listBox.SelectedValue != null && !string.IsNullOrEmpty(this.listBox.SelectedValue.ToString()))
            {
                // The event is invoked without a null check, so a handler must be attached before
                // OK or a double-click.
                var dependencyEvent = new DependencyPropertyChangedEventArgs(Selector.SelectedValueProperty, null, this.listBox.SelectedValue);
                this.SelectedValue(this, dependencyEvent);
            }
        }

        private void Button_RefreshClick(object sender, RoutedEventArgs e)
        {
            this.refreshButton.IsEnabled = false;
            this.progressBar.Visibility = Visibility.Visible;
            // Refresh was disabled just above, so RunWorkerAsync is not called again while the
            // worker is still busy.
            this.backgroundWorker.RunWorkerAsync();
        }

        private void listBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (this.listBox.SelectedIndex > -1)
            {
                this.SaveSelectedValue();
                this.Close();
            }
        }
    }
}
