using System.Windows;

namespace FenraLia
{
  /// <summary>
  /// Starts the wizard's main window.
  /// </summary>
  public partial class App : Application
  {
  }
}
