/*
 * Prepares the runtime parameters for the chosen database type. Perform reads the database type,
 * clears the other engine's parameters, then runs that engine's setup. SqlActions fills SQL Server
 * defaults and drops credentials by install mode. OracleActions resolves the Oracle client folder
 * and checks that two tools are in it. All steps read and write the shared RuntimeParameters
 * store, and a false result comes with a message.
 */
using System;
using System.IO;
using System.Windows;
using FenraLia.Constants;
using FenraLia.Core.Intefaces;
using FenraLia.RuntimeInfo;
using FenraLia.Utils;

namespace FenraLia.Actions
{
  public class DatabaseParametersAction : IAction
  {
    #region Implementation of IAction 

    public bool Perform()
    {
      string databaseType = RuntimeParameters.GetStringParameter(PublicConstants.DatabaseType);

      if (string.IsNullOrEmpty(databaseType))
      {
        RuntimeExceptions.RaiseMessage(null, "Undefined database type");
        return false;
      }

      // Any value other than the Oracle constant is handled as SQL Server; the read value is
      // lowered before the comparison.
      if (databaseType.ToLower() == PublicConstants.Oracle)
      {
        // The Remove methods always return true, so && only sets the order: the removal runs first
        // and the result is that of the engine's actions.
        return RemoveSqlParameters() && OracleActions();
      }
        return RemoveOracleParameters() && SqlActions();
    }

    public bool SqlActions()
    {
      string sqlUser = RuntimeParameters.GetStringParameter(PublicConstants.SqlServerUser);
      string sqlPassword = RuntimeParameters.GetStringParameter(PublicConstants.SqlServerPassword);
      string sqlPrefix = RuntimeParameters.GetStringParameter(PublicConstants.SqlDbPrefix);
      string sqlInstanceName = RuntimeParameters.GetStringParameter(PublicConstants.InstanceName);
      string sqlServerConfigUser = RuntimeParameters.GetStringParameter(PublicConstants.SqlServerConfigUser);
      string sqlServerConfigPassword = RuntimeParameters.GetStringParameter(PublicConstants.SqlServerConfigPassword);
      string sqlPrefixPhysicalFiles = RuntimeParameters.GetStringParameter(PublicConstants.SqlPrefixPhysicalFiles);

      if (string.IsNullOrEmpty(sqlPrefix))
      {
        // An empty prefix takes the instance name, e.g. instance "INST1" with no prefix gives
        // prefix "INST1".
        RuntimeParameters.AddParameter(new RuntimeInfo.RuntimeParameter(PublicConstants.SqlDbPrefix, sqlInstanceName, null, true));
      }

      // Unlike the prefix, only a missing value gets the default 1; an empty string is kept as it
      // is.
      if (sqlPrefixPhysicalFiles == null)
      {
        RuntimeParameters.AddParameter(new RuntimeInfo.RuntimeParameter(PublicConstants.SqlPrefixPhysicalFiles, 1, null, true));
      }

      // Database-only mode drops the config credentials; in any other mode they default to the
      // main SQL credentials.
      if (RuntimeParameters.IsParameter(PublicConstants.DatabaseOnlyMode, "1"))
      {
        if (!string.IsNullOrEmpty(sqlServerConfigUser))
        {
          RuntimeParameters.RemoveParameter(PublicConstants.SqlServerConfigUser);
        }
        if (!string.IsNullOrEmpty(sqlServerConfigPassword))
        {
          RuntimeParameters.RemoveParameter(PublicConstants.SqlServerConfigPassword);
        }
      }
      else
      {
        if (string.IsNullOrEmpty(sqlServerConfigUser))
        {
          // The copy uses values read at the top of the method, so it still works in client-only
          // mode, where the main credentials are removed just after.
          RuntimeParameters.AddParameter(new RuntimeInfo.RuntimeParameter(PublicConstants.SqlServerConfigUser, sqlUser, null, true));
        }
        if (string.IsNullOrEmpty(sqlServerConfigPassword))
        {
          RuntimeParameters.AddParameter(new RuntimeInfo.RuntimeParameter(PublicConstants.SqlServerConfigPassword, sqlPassword, null, true));
        }

        // In client-only mode only the config credentials remain once the main user and password
        // are removed.
        if (RuntimeParameters.IsParameter(PublicConstants.ClientOnlyMode, "1"))
        {
          if (!string.IsNullOrEmpty(sqlUser))
          {
            RuntimeParameters.RemoveParameter(PublicConstants.SqlServerUser);
          }
          if (!string.IsNullOrEmpty(sqlPassword))
          {
            RuntimeParameters.RemoveParameter(PublicConstants.SqlServerPassword);
          }
        }
      }

      return true;
    }

    private static bool OracleActions()
    {
      string oracleClient = RuntimeParameters.GetStringParameter(PublicConstants.OracleClient);
      if (string.IsNullOrEmpty(oracleClient))
      {
        RuntimeExceptions.RaiseMessage(null, "ERROR: Action 'SetOracleDllPathAction'. Oracle client name is invalid: '" + oracleClient + "'");
        return false;
      }
      // The path comes from OracleUtil for the given client; an empty result fails the action.
      string oracleDllPath = OracleUtil.GetOracleDllPath(oracleClient);
      if (string.IsNullOrEmpty(oracleDllPath))
      {
        RuntimeExceptions.RaiseMessage(null, "ERROR: Action 'SetOracleDllPathAction'. Oracle dll path is invalid: '" + oracleDllPath + "'");
        return false;
      }
      // The path is stored before the tool checks, so it stays set even when a check below fails.
      RuntimeParameters.AddParameter(new RuntimeInfo.RuntimeParameter(PublicConstants.OracleDllPath, oracleDllPath, null, true));

      // Both tools must sit in the client folder; the first missing one is named in a message box
      // and stops the action.
      if (!CheckUtilAvailable(oracleDllPath, PublicConstants.ImpExe))
      {
        MessageBox.Show(string.Format(ResourcesUtil.GetResourceValue("OracleUtilErrorMessage"), PublicConstants.ImpExe), RuntimeParameters.GetStringParameter("PRODUCTNAME"), MessageBoxButton.OK, MessageBoxImage.Hand);
        return false;
      }

      if (!CheckUtilAvailable(oracleDllPath, PublicConstants.SqlPlusExe))
      {
        MessageBox.Show(string.Format(ResourcesUtil.GetResourceValue("OracleUtilErrorMessage"), PublicConstants.SqlPlusExe), RuntimeParameters.GetStringParameter("PRODUCTNAME"), MessageBoxButton.OK, MessageBoxImage.Hand);
        return false;
      }

      return true;
    }

    private static bool RemoveOracleParameters()
    {
      // Removes the Oracle path, tablespace space, instance and version, then returns true.
      RuntimeParameters.RemoveParameter(PublicConstants.OracleDllPath);
      RuntimeParameters.RemoveParameter(PublicConstants.OracleTablespaceSpace);
      RuntimeParameters.RemoveParameter(PublicConstants.OracleInstance);
      RuntimeParameters.RemoveParameter(PublicConstants.OracleVersion);

      return true;
    }

    private static bool RemoveSqlParameters()
    {
      // Clears the SQL Server user, password, config credentials, server and prefix, then returns
      // true.
      RuntimeParameters.RemoveParameter(PublicConstants.SqlServerUser);
      RuntimeParameters.RemoveParameter(PublicConstants.SqlServerPassword);
      RuntimeParameters.RemoveParameter(PublicConstants.SqlServerConfigUser);
      RuntimeParameters.RemoveParameter(PublicConstants.SqlServerConfigPassword);
      RuntimeParameters.RemoveParameter(PublicConstants.SqlServer);
      RuntimeParameters.RemoveParameter(PublicConstants.SqlDbPrefix);

      return true;
    }

    private static bool CheckUtilAvailable(string oracleDllPath, string name)
    {
      // Joins folder and name with the platform separator, e.g. "C:\ora\bin" and "t.exe" give
      // "C:\ora\bin\t.exe"; an empty folder returns false without touching the disk.
      return (!string.IsNullOrEmpty(oracleDllPath) && File.Exists(oracleDllPath + Path.DirectorySeparatorChar + name));
    }
    #endregion
  }
}
