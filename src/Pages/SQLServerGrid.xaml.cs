/*
 * A database grid whose Browse button opens DatabaseBrowseWindow and copies the selected value
 * into serverValue.
 */
namespace FenraLia.Pages {
  using System.Windows;
  using System.Windows.Controls;
  using FenraLia.Windows;

  /// <summary>
  /// Interaction logic for SQLServerGrid.xaml
  /// </summary>
  public partial class SQLServerGrid : UserControl {
    public SQLServerGrid() {
      InitializeComponent();
    }

    private void BrowseButton_Click(object sender, RoutedEventArgs e) {
      var browseWindow = new DatabaseBrowseWindow();
      // Subscribed before ShowDialog, which blocks; each selection overwrites the value, so the
      // last one wins.
      browseWindow.SelectedValue += (window, selection) => this.serverValue.Value = selection.NewValue;
      browseWindow.ShowDialog();
    }
  }
}
