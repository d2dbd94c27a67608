namespace FenraLia.Pages
{
  using System.Windows.Controls;

  /// <summary>
  /// Interaction logic for OracleGrid.xaml
  /// </summary>
  public partial class OracleGrid : UserControl
  {
    public OracleGrid()
    {
      // InitializeComponent builds the client list, password box and tablespace field.
      InitializeComponent();
    }

  }
}
