/*
 * Flags the target window to close, then runs the stored msiexec uninstall command and always
 * reports success.
 */
using FenraLia.Core.Intefaces;
using FenraLia.Core.Parcers;
using FenraLia.Core.Tools.MsiexecCommandLine;
using FenraLia.RuntimeInfo;

namespace FenraLia.Actions
{
  public class DeleteAction : IAction
  {
    #region IAction Members

    public bool Perform()
    {
      RuntimeParameters.CloseTargetWindow = true;
      MsiexecRunUtil.RunCommand(MSICommandsParser.UninstallString);
      return true;
    }

    #endregion
  }
}
