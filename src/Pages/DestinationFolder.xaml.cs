namespace FenraLia.Pages {
  using System.Windows;
  using System.Windows.Navigation;
  using FenraLia.Core.Tools.ControlTool;
  using FenraLia.Utils;
  using FenraLia.Windows;

  /// <summary>
  /// Interaction logic for DestinationFolder.xaml
  /// </summary>
  public partial class DestinationFolder : PageFunction<string> {
    public DestinationFolder() {
      // InitializeComponent builds the destination and database folder fields from XAML.
      InitializeComponent();
    }

    private void AdvancedButton_Click(object sender, RoutedEventArgs e) {
      // The page's folders are stored first, so that the dialog's folders follow them.
      FrameworkElementUtil.GatherPageInfo(ControlParser.GetPageControlsAndResources(this));
      if (new AdvancedFolderSettingsWindow().ShowDialog() == true) {
        RuntimeParametersHelper.HasFoldersControlInfo = true;
        this.advancedFolders.Items = new RuntimeParametersHelper().FoldersInfo;
      }
    }
  }
}
