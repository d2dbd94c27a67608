namespace FenraLia.Pages {
  using System.Windows;
  using System.Windows.Navigation;
  using FenraLia.Core.Tools.ControlTool;
  using FenraLia.RuntimeInfo;
  using FenraLia.Utils;
  using FenraLia.Windows;

  /// <summary>
  /// Interaction logic for DestinationFolder.xaml
  /// </summary>
  public partial class DestinationFolder : PageFunction<string> {
    public DestinationFolder() {
      // InitializeComponent builds the destination and database folder fields from XAML.
      InitializeComponent();
      if (RuntimeParametersHelper.HasFoldersControlInfo) {
        this.advancedFolders.Items = RuntimeParametersHelper.GetFoldersInfo();
      }
    }

    private void AdvancedButton_Click(object sender, RoutedEventArgs e) {
      // The page's folders are stored first, so that the dialog's folders follow them, and the
      // page shows what the dialog stored.
      var controls = ControlParser.GetPageControlsAndResources(this);
      FrameworkElementUtil.GatherPageInfo(controls);
      if (new AdvancedFolderSettingsWindow().ShowDialog() == true) {
        FrameworkElementUtil.FillFieldsNextPage(controls, RuntimeParameters.ParametersTable);
        RuntimeParametersHelper.HasFoldersControlInfo = true;
        this.advancedFolders.Items = new RuntimeParametersHelper().FoldersInfo;
      }
    }
  }
}
