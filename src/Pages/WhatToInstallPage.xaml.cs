namespace FenraLia.Pages
{
  using System.Linq;
  using System.Windows.Controls;
  using FenraLia.Core.DependencyObjects;

  /// <summary>
  /// Interaction logic for WhatToInstallPage.xaml
  /// </summary>
  public partial class WhatToInstallPage : Page
  {
    public WhatToInstallPage()
    {     
      // InitializeComponent builds the list of install mode items from XAML.
      InitializeComponent();
      // Each item's Tag holds its mode's ControlValue, "1" for the chosen mode and empty for the
      // others; the selection follows them when they are filled back.
      foreach (ListBoxItem item in this.listBox.Items)
      {
        var mode = (ControlValue)item.Tag;
        mode.PropertyChanged += (sender, e) => item.IsSelected = (string)mode.Value == "1";
        item.IsSelected = (string)mode.Value == "1";
      }
    }

    private void listBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      foreach (ListBoxItem item in this.listBox.Items.Cast<ListBoxItem>().Where(item => item.IsSelected || e.RemovedItems.Contains(item)))
      {
        ((ControlValue)item.Tag).Value = item.IsSelected ? "1" : string.Empty;
      }
    }
  }
}
