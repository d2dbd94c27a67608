using System.Windows.Controls;
using System.Windows.Input;
using FenraLia.Commands;

namespace FenraLia.Controls
{
  /// <summary>
  /// A folder text box: a double-click opens the folder dialog, and the chosen folder fills it.
  /// </summary>
  public class AdvancedTextBox : TextBox
  {
    public AdvancedTextBox()
    {
      new OpenDatabaseDirectoryCommand().BindCommand(this);
    }

    protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
    {
      base.OnMouseDoubleClick(e);
      OpenDatabaseDirectoryCommand.OpenDirectory.Execute(null, this);
    }
  }
}
