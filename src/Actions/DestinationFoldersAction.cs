/*
 * Fills in the install folder parameters according to the install mode and database type, deriving
 * defaults from the install location: a data folder, a database folder, and MDF and LDF folders
 * beneath the database folder. Client-only mode drops all database folders, Oracle keeps only the
 * database folder, and other database types also get MDF and LDF folders. Parameters that are
 * already present are kept. The method returns false only when the install location or database
 * type is unset, or when the database folder cannot be read back after being added.
 */
using System.IO;

using FenraLia.Constants;
using FenraLia.Core.Intefaces;
using FenraLia.RuntimeInfo;
using FenraLia.Utils;

namespace FenraLia.Actions
{
  public class DestinationFoldersAction : IAction
  {
    #region IAction Members

    public bool Perform()
    {
      RuntimeParametersHelper.HasIisControlInfo = false;
      RuntimeParameter databaseFolder = RuntimeParameters.GetParameter(PublicConstants.DatabaseFolder);
      RuntimeParameter mdfFilesFolder = RuntimeParameters.GetParameter(PublicConstants.MdfFilesFolder);
      RuntimeParameter ldfFilesFolder = RuntimeParameters.GetParameter(PublicConstants.LdfFilesFolder);
      RuntimeParameter dataFolder = RuntimeParameters.GetParameter(PublicConstants.DataFolder);
      RuntimeParameter databaseType = RuntimeParameters.GetParameter(PublicConstants.DatabaseType);
      RuntimeParameter installlocation = RuntimeParameters.GetParameter(PublicConstants.InstallLocation);

      if (installlocation == null || databaseType == null)
      {
        return false;
      }

      // Database-only mode has no data folder, and the install location is redirected to the
      // database folder when one is set.
      if (IsMode(PublicConstants.DatabaseOnlyMode))
      {
        RuntimeParameters.RemoveParameter(dataFolder);
        RuntimeParameters.UpdateParameterValue(PublicConstants.InstallLocation, databaseFolder != null ? databaseFolder.Value : installlocation.Value, string.Empty);
      }
      else
      {
        if (dataFolder == null)
        {
          RuntimeParameters.AddParameter(new RuntimeParameter(PublicConstants.DataFolder, Path.Combine(installlocation.Value.ToString(), PublicConstants.Data)));
        }
      }

      if (IsMode(PublicConstants.ClientOnlyMode))
      {
        RuntimeParameters.RemoveParameter(databaseFolder);
        RuntimeParameters.RemoveParameter(mdfFilesFolder);
        RuntimeParameters.RemoveParameter(ldfFilesFolder);
        return true;
      }

      if (databaseFolder == null)
      {
        RuntimeParameters.AddParameter(new RuntimeParameter(PublicConstants.DatabaseFolder, Path.Combine(installlocation.Value.ToString(), PublicConstants.Database)));
      }

      if (IsOracle(databaseType.Value as string))
      {
        RuntimeParameters.RemoveParameter(mdfFilesFolder);
        RuntimeParameters.RemoveParameter(ldfFilesFolder);
        return true;
      }

      // The database folder is read again so that a folder added just above is seen; otherwise the
      // local variable would still hold null.
      databaseFolder = RuntimeParameters.GetParameter(PublicConstants.DatabaseFolder);

      if (databaseFolder == null)
      {
        return false;
      }

      if (mdfFilesFolder == null)
      {
        RuntimeParameters.AddParameter(new RuntimeParameter(PublicConstants.MdfFilesFolder, Path.Combine(databaseFolder.Value.ToString(), PublicConstants.MDF)));
      }

      if (ldfFilesFolder == null)
      {
        RuntimeParameters.AddParameter(new RuntimeParameter(PublicConstants.LdfFilesFolder, Path.Combine(databaseFolder.Value.ToString(), PublicConstants.LDF)));
      }

      // These locals still hold the values read on entry, so this check runs only when both the
      // MDF and LDF folders were supplied before this action, not when they were defaulted above.
      if (mdfFilesFolder != null && ldfFilesFolder != null)
      {
        string parentMdfFolder = Directory.GetParent(mdfFilesFolder.Value.ToString()).FullName.ToLower();
        string parentLdfFolder = Directory.GetParent(ldfFilesFolder.Value.ToString()).FullName.ToLower();
        // Both parents are compared without regard to case against the full database folder path,
        // and the database folder is replaced by the MDF folder value only when neither matches.
        // For example, an MDF folder D:\Sql\Mdf has the parent d:\sql, which differs from
        // C:\Inst\Database, so the database folder becomes D:\Sql\Mdf.
        if (parentMdfFolder != Path.GetFullPath(databaseFolder.Value.ToString()).ToLower() && parentLdfFolder != Path.GetFullPath(databaseFolder.Value.ToString()).ToLower())
        {
          RuntimeParameters.SetParameter(PublicConstants.DatabaseFolder, mdfFilesFolder.Value);
        }
      }

      return true;
    }

    #endregion

    #region Methods

    private static bool IsOracle(string value)
    {
      return !string.IsNullOrEmpty(value) && value.ToLower() == PublicConstants.Oracle.ToLower();
    }

    private static bool IsMode(string mode)
    {
      string installMode = RuntimeParameters.GetStringParameter(mode);

      // A mode counts as on only for the exact value "1"; a missing parameter or any other value
      // means off.
      return installMode != null && installMode.ToLower() == "1";
    }

    #endregion
  }
}
