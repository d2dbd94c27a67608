/*
 * A dialog for picking a user account, either from local users or from a domain search. The domain
 * search uses credentials entered through DomainsCredentialsDialog. Search runs the ADUtil lookup
 * on a BackgroundWorker and fills usersList from the returned name map. Change handlers copy
 * Domain, Filter, FindAll and SearchUsersLimit from their controls, and the lookup reads them. OK
 * or a double-click stores the choice in DomainUser and closes; callers may preset Domain and
 * ItemsSource first and read DomainUser afterwards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using FenraLia.RuntimeInfo;
using FenraLia.Utils;

namespace FenraLia.Windows
{
    /// <summary>
    /// Interaction logic for SearchAccountDialog.xaml
    /// </summary>
    public partial class SearchAccountDialog
    {
        public Dictionary<string, string> ItemsSource { get; set; }

        public string Domain { get; set; }

        public string DomainUser { get; set; }

        public string Filter { get; set; }

        public bool FindAll { get; set; }

        public int SearchUsersLimit { get; set; }

        /// <summary>
        /// Default for SearchUsersLimit, shown in limitTB when it loads.
        /// </summary>
        private const int limit = 20;

        /// <summary>
        /// Set only by fillCredBtn_Click; the domain search in DoWork is skipped while this or
        /// password is empty.
        /// </summary>
        private string userName;

        private string password;

        public SearchAccountDialog()
        {
            this.InitializeComponent();
            this.SearchUsersLimit = SearchAccountDialog.limit;
        }

        private void domainSCB_Loaded(object sender, RoutedEventArgs e)
        {
            // With no Domain preset, the machine name is used.
            this.domainSCB.Text = this.Domain ?? Environment.MachineName;
            var comment = this.commentCDTB.Text;
            if (this.ItemsSource != null && this.ItemsSource.Count > 0)
            {
                this.FillUsersList(this.usersList, this.ItemsSource);
            }
            // Each * in the comment text is replaced with the value of ADUtil.CurrentDomainUser.
            if (comment.IndexOf("*") > -1)
            {
                this.commentCDTB.Text = comment.Replace("*", ADUtil.CurrentDomainUser);
            }
        }

        private void searchButton_Click(object sender, RoutedEventArgs e)
        {
            this.progressBar.Visibility = Visibility.Visible;
            var backgroundWorker = new BackgroundWorker();
            backgroundWorker.DoWork += this.backgroundWorker_DoWork;
            backgroundWorker.RunWorkerCompleted += this.backgroundWorker_RunWorkerCompleted;
            // The checkbox state is read here on the UI thread and handed over as the worker
            // argument, so DoWork never reads the control.
            backgroundWorker.RunWorkerAsync(this.localCredentialsCB.IsChecked.Value);
        }

        private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.progressBar.Visibility = Visibility.Hidden;
            // Runs on the UI thread after DoWork; if the search failed or was skipped, ItemsSource
            // is unchanged, and if it is still null nothing is filled.
            this.FillUsersList(this.usersList, this.ItemsSource);
        }

        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // The argument is the boxed bool from searchButton_Click, and ToString plus Parse
                // turn it back into a bool.
                if (bool.Parse(e.Argument.ToString()))
                {
                    this.ItemsSource = ADUtil.GetLocalUsersLocation(this.Domain);
                }
                else
                {
                    if (!string.IsNullOrEmpty(this.userName) && !string.IsNullOrEmpty(this.password))
                    {
                        this.ItemsSource = ADUtil.GetDomainUsersAdsPath(this.Domain, this.userName, this.password, this.Filter,
                            this.SearchUsersLimit, this.FindAll);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are handled here rather than in RunWorkerCompleted, so completion still
                // runs and refills the list from the unchanged ItemsSource. The message box is
                // shown from the worker thread.
                RuntimeExceptions.RaiseException(null, ex);
                MessageBox.Show(string.Format(ResourcesUtil.GetResourceValue("ErrorSearchingUsers"), ex.Message),
                   RuntimeParameters.GetStringParameter("PRODUCTNAME"), MessageBoxButton.OK,MessageBoxImage.Error);
            }
        }

        private void FillUsersList(ListView listView, Dictionary<string, string> list)
        {
            if (listView != null && list != null)
            {
                // This clears listView but adds rows to usersList. Every caller passes usersList,
                // so both name the same control.
                listView.Items.Clear();
                foreach (var item in list)
                {
                    // Each key and value pair becomes one Dict row; SaveSelectedUser later reads
                    // its AccountName.
                    this.usersList.Items.Add(new Dict<string, string>(item.Key, item.Value));
                }
            }
        }

        private void closeBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void domainSCB_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.Domain = this.domainSCB.Text;
        }

        private void okBtn_Click(object sender, RoutedEventArgs e)
        {
            this.SaveSelectedUser();
            this.Close();
        }

        private void SaveSelectedUser()
        {
            // The current-user option stores the current account as DOMAIN\user. Otherwise the
            // selected row's AccountName is used, and with no selection DomainUser keeps its
            // earlier value.
            if (this.useCurDomainUser.IsChecked.Value)
            {
                this.DomainUser = ADUtil.CurrentDomainUser;
            }
            else
            {
                this.useCurDomainUser.IsChecked = false;
                // The cast relies on rows being Dict<string, string>, as FillUsersList adds them.
                var userValue = (Dict<string, string>)this.usersList.SelectedValue;
                if (userValue != null && !string.IsNullOrEmpty(userValue.AccountName))
                {
                    this.DomainUser = userValue.AccountName;
                }
            }
        }

        private void fillCredBtn_Click(object sender, RoutedEventArgs e)
        {
            DomainsCredentialsDialog domainCredential = new DomainsCredentialsDialog();
            // Search is enabled only when both fields were filled and OK was pressed. An empty or
            // cancelled dialog keeps the earlier credentials and button state.
            if (domainCredential.ShowDialog() == true && !string.IsNullOrEmpty(domainCredential.User) && !string.IsNullOrEmpty(domainCredential.Password))
            {
                this.userName = domainCredential.User;
                this.password = domainCredential.Password;
                searchButton.IsEnabled = true;
            }
        }

        /// <summary>
        /// A local search needs no credentials, so Search is enabled at once. Unchecking disables
        /// Search until fillCredBtn_Click accepts credentials again.
        /// </summary>
        private void localCredentialsCB_Click(object sender, RoutedEventArgs e)
        {
            var isChecked = this.localCredentialsCB.IsChecked.Value;
            if (fillCredBtn != null)
            {
                fillCredBtn.IsEnabled = !isChecked;
            }
            if (this.paramsGB != null)
            {
                this.paramsGB.IsEnabled = !isChecked;
            }
            if (this.searchButton != null)
            {
                this.searchButton.IsEnabled = isChecked;
            }
        }

        private void findAllCB_Click(object sender, RoutedEventArgs e)
        {
            // FindAll disables the text filter and enables the limit box, so this handler never
            // leaves both enabled together.
            var isChecked = this.findAllCB.IsChecked.Value;
            this.FindAll = isChecked;
            if (this.filterTB != null)
            {
                this.filterTB.IsEnabled = !isChecked;
            }
            if (this.limitTB != null)
            {
                this.limitTB.IsEnabled = isChecked;
            }
        }

        private void limitTB_TextChanged(object sender, TextChangedEventArgs e)
        {
            int limit;
            // Invalid text keeps the previous SearchUsersLimit and only turns the box red. For
            // example, "abc" leaves 20 in place at start, while "-5" parses and is stored.
            if (int.TryParse(this.limitTB.Text, out limit))
            {
                this.SearchUsersLimit = limit;
                limitTB.Background = Brushes.White;
            }
            else
            {
                limitTB.Background = Brushes.Red;
            }
        }

        private void filterTB_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.Filter = this.filterTB.Text;
        }

        private void limitTB_Loaded(object sender, RoutedEventArgs e)
        {
            this.limitTB.Text = this.SearchUsersLimit.ToString();
        }

        private void useCurDomainUser_Click(object sender, RoutedEventArgs e)
        {
            // SaveSelectedUser ignores the list while this box is checked, so the search controls
            // are disabled with it.
            this.searchGB.IsEnabled = !this.useCurDomainUser.IsChecked.Value;
        }

        private void usersList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click saves and closes the same way OK does; with no row selected,
            // DomainUser keeps its earlier value.
            this.SaveSelectedUser();
            this.Close();
        }
    }
}
