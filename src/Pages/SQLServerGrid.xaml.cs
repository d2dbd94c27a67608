namespace FenraLia.Pages {
  using System.Windows.Controls;

  /// <summary>
  /// Interaction logic for SQLServerGrid.xaml
  /// </summary>
  public partial class SQLServerGrid : UserControl {
    public SQLServerGrid() {
      // InitializeComponent builds the login, server and password controls from XAML.
      InitializeComponent();
    }
  }
}
