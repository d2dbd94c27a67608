/*
 * Runs msiexec with the update command string from MSICommandsParser and then asks for the target
 * window to close.
 */
using FenraLia.Core.Intefaces;
using FenraLia.Core.Parcers;
using FenraLia.Core.Tools.MsiexecCommandLine;
using FenraLia.RuntimeInfo;

namespace FenraLia.Actions
{
  public class UpdateAction : IAction
  {
    public bool Perform()
    {
      if (RuntimeParameters.ParametersTable != null)
      {
        string installationString = MSICommandsParser.UpdateInstallationString;
        // With no parameters table or an empty command, nothing runs and false is returned.
        if (!string.IsNullOrEmpty(installationString))
        {
          MsiexecRunUtil.RunCommand(installationString);

          RuntimeParameters.CloseTargetWindow = true;
          return true;
        }
      }

      return false;
    }
  }
}
