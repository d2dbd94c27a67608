using FenraLia.Core.Intefaces;
using FenraLia.Core.Parcers;
using FenraLia.Core.Tools.MsiexecCommandLine;
using FenraLia.RuntimeInfo;

namespace FenraLia.Actions
{
  public class InstallAction : IAction
  {
    #region IAction Members

    /// <summary>
    /// Asks for the target window to close and runs the new instance's install command line.
    /// </summary>
    public bool Perform()
    {
      RuntimeParameters.CloseTargetWindow = true;
      MsiexecRunUtil.RunCommand(MSICommandsParser.InstallNewInstanceMode);
      return true;
    }

    #endregion
  }
}
