/*
 * Turns install modes into skip flags: database-only mode skips IIS configuration, and client-only
 * mode skips both installing and uninstalling SQL data. Each flag is removed when its mode is off,
 * so running again after a mode change leaves no stale flag behind.
 */
using FenraLia.Constants;
using FenraLia.Core.Intefaces;
using FenraLia.RuntimeInfo;

namespace FenraLia.Actions
{
  public class InstallationModeAction : IAction
  {
    #region IAction Members

    public bool Perform()
    {
      if (RuntimeParameters.IsParameter(PublicConstants.DatabaseOnlyMode, "1"))
      {
        RuntimeParameters.AddParameter(new RuntimeParameter(PublicConstants.SkipConfigureIis, "1"));
      }
      else
      {
        RuntimeParameters.RemoveParameter(PublicConstants.SkipConfigureIis);
      }

      if (RuntimeParameters.IsParameter(PublicConstants.ClientOnlyMode, "1"))
      {
        RuntimeParameters.AddParameter(new RuntimeParameter(PublicConstants.SkipInstallSqlData, "1"));
        RuntimeParameters.AddParameter(new RuntimeParameter(PublicConstants.SkipUninstallSqlData, "1"));
      }
      else
      {
        RuntimeParameters.RemoveParameter(PublicConstants.SkipInstallSqlData);
        RuntimeParameters.RemoveParameter(PublicConstants.SkipUninstallSqlData);
      }

      return true;
    }

    #endregion
  }
}
