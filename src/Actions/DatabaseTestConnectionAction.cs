/*
 * Checks that the chosen database can be reached, showing a message box for each failure. Perform
 * picks the SQL Server or the Oracle test by the DatabaseType parameter. The SQL test builds a
 * connection string from runtime parameters and maps the numeric error code from SQLUtil to a
 * message. The Oracle test either loads the Oracle data-access assembly by reflection and queries
 * the tablespace directly, or runs an Oracle utility and reads a three-character status string.
 * Both Oracle paths share the errorMessages table.
 */
using System.Data.SqlClient;
using System.Reflection;
using System.Windows;
using FenraLia.Constants;
using FenraLia.Core.Intefaces;
using FenraLia.Core.Tools.Functions;
using FenraLia.RuntimeInfo;
using FenraLia.Utils;
using System;

namespace FenraLia.Actions
{
  public class DatabaseTestConnectionAction : IAction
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

      // Both sides are lowered, so any other non-empty type, including an unknown one, runs the
      // SQL Server test.
      return databaseType.ToLower() == PublicConstants.Oracle.ToLower() ? OracleTestConnection() : SqlTestConnection();
    }

    public bool SqlTestConnection()
    {
      bool? mode = RuntimeParameters.GetBoolParameter(PublicConstants.TestConnection);

      // Only an explicit false skips the test; a missing TestConnection parameter still runs it.
      if (mode.HasValue && !mode.Value)
      { return true; }

      string sqlConnectionString = GetSqlConnectionString(PublicConstants.SqlServer, PublicConstants.SqlServerUser, PublicConstants.SqlServerPassword);

      if (string.IsNullOrEmpty(sqlConnectionString))
      {
        RuntimeExceptions.RaiseMessage(this, "Connection string is empty");
        return false;
      }

      // In client-only mode the user passed to the test is the config user rather than the main
      // one.
      string sqlServerUser = RuntimeParameters.IsParameter(PublicConstants.ClientOnlyMode, "1")
                               ? RuntimeParameters.GetStringParameter(PublicConstants.SqlServerConfigUser)
                               : RuntimeParameters.GetStringParameter(PublicConstants.SqlServerUser);

      // The last argument is true only for a non-client install whose server IsLocal does not
      // recognize, e.g. "dbhost\inst".
      var result = SQLUtil.TestSqlServerConnection(sqlConnectionString, sqlServerUser, true,
        !IsClientMode() && !IsLocal(RuntimeParameters.GetStringParameter(PublicConstants.SqlServer)));

      // Code 3 gives a warning and code 1 a permission error naming the user; both still fail the
      // action.
      if (result.ErrorCode == 3)
      {
        MessageBox.Show(ResourcesUtil.GetResourceValue("SQLRemoteServerWarningMessage"), RuntimeParameters.GetStringParameter("PRODUCTNAME"), MessageBoxButton.OK, MessageBoxImage.Warning);
        return false;
      }
      
      if (result.ErrorCode == 1)
      {
        MessageBox.Show(string.Format(ResourcesUtil.GetResourceValue("SQLTestuserPermissionErrorMessage"), sqlServerUser), RuntimeParameters.GetStringParameter("PRODUCTNAME"), MessageBoxButton.OK, MessageBoxImage.Hand);
        return false;
      }

      // Code 2 puts the returned text into the version message; any other non-zero code uses the
      // generic message.
      if (result.ErrorCode == 2)
      {
        MessageBox.Show(string.Format(ResourcesUtil.GetResourceValue("SQLVersionValidationMessage"), result.ErrorMessage), RuntimeParameters.GetStringParameter("PRODUCTNAME"), MessageBoxButton.OK, MessageBoxImage.Hand);
        return false;
      }

      if (result.ErrorCode != 0)
      {
        // Replace collapses a doubled period in the formatted text, e.g. "failed.." becomes
        // "failed.".
        MessageBox.Show(string.Format(ResourcesUtil.GetResourceValue("SQLConnectionAttemptErrorMessage"), result.ErrorMessage).Replace("..","."), RuntimeParameters.GetStringParameter("PRODUCTNAME"), MessageBoxButton.OK, MessageBoxImage.Hand);
        return false;
      }

      return true;
    }

    private static string GetSqlConnectionString(string serverKey, string userKey, string passwordKey)
    {
      string sqlUser = RuntimeParameters.GetStringParameter(userKey);
      string sqlPassword = RuntimeParameters.GetStringParameter(passwordKey);
      string sqlServer = RuntimeParameters.GetStringParameter(serverKey);

      // Without a user or server no string is built, and the caller reports it as empty. A null
      // password is sent as empty text.
      if (string.IsNullOrEmpty(sqlUser) || string.IsNullOrEmpty(sqlServer))
      {
        RuntimeExceptions.RaiseMessage(null, "SQLTestConnectionAction: user name or database name is empty");
        return null;
      }
      SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
      builder.UserID = sqlUser;
      builder.Password = sqlPassword ?? string.Empty;
      builder.DataSource = sqlServer;
      // Uses SQL authentication with a 10-second connect timeout and sets no database name.
      builder.ConnectTimeout = 10;

      return builder.ConnectionString;
    }

    private static bool IsClientMode()
    {
      string clientOnlyMode = RuntimeParameters.GetStringParameter(PublicConstants.ClientOnlyMode);

      // Only the exact text "1" counts as client mode.
      return (clientOnlyMode != null && clientOnlyMode == "1");
    }

    public bool OracleTestConnection()
    {
      string systemPassword = RuntimeParameters.GetStringParameter(PublicConstants.OracleSystemPassword);
      string oracleClient = RuntimeParameters.GetStringParameter(PublicConstants.OracleClient);
      string source = RuntimeParameters.GetStringParameter(PublicConstants.OracleInstance);
      string tablespace = RuntimeParameters.GetStringParameter(PublicConstants.OracleTablespace);
      string clientOnlyMode = RuntimeParameters.GetStringParameter(PublicConstants.ClientOnlyMode);
      int? oracleTablespaceSpace = RuntimeParameters.GetIntParameter(PublicConstants.OracleTablespaceSpace);
      double freeSpace = 0;

      // The required free space is read only outside client-only mode, e.g. 500 becomes 500.0. It
      // stays 0 otherwise, and 0 skips the free-space check later.
      if (clientOnlyMode != "1" && oracleTablespaceSpace != null)
      {
        freeSpace = double.Parse(oracleTablespaceSpace.Value.ToString());
      }

      string oracleDataAccessVer = RuntimeParameters.GetStringParameter(PublicConstants.OracleDataAccessVersion);

      // If the Checkers test on instance, tablespace and data-access version fails, the action
      // fails with no message box here.
      if (!Checkers.NotNullOrEmptyThree.Invoke(source, tablespace, oracleDataAccessVer))
      {
        return false;
      }



      bool result;
      string errorMsg;
      string processorArchitecture = System.Environment.GetEnvironmentVariable(PublicConstants.ProcessorArchitecture);
      // The external-utility path runs only when three things hold: the architecture variable is
      // set, the variable is not X86 or the process is 64-bit (IntPtr.Size 8), and OracleUtil
      // reports a 32-bit client. Every other case runs in-process.
      if (processorArchitecture != null && ((string.Compare(processorArchitecture, PublicConstants.X86, true) != 0)
                          || IntPtr.Size == 8)
                          && OracleUtil.IsOracle32(oracleClient))
      {
        result = Oracle32TestConnection(source, systemPassword, tablespace, freeSpace, oracleDataAccessVer, out errorMsg);
      }
      else
      {
        result = OracleTestConnection(oracleDataAccessVer, source, systemPassword, tablespace, freeSpace, out errorMsg);
      }

      if (!result)
      {
        MessageBox.Show(errorMsg, RuntimeParameters.GetStringParameter("PRODUCTNAME"), MessageBoxButton.OK, MessageBoxImage.Hand);
        return false;
      }

      return true;
    }

    private static bool IsLocal(string name)
    {
      if (string.IsNullOrEmpty(name))
      {
        return false;
      }

      string sqlServerValue = name.Trim().ToLower();

      // The name is trimmed and lowered first, so " .\SQLEXPRESS" matches the ".\" prefix; this
      // block matches named instances on this machine.
      if (sqlServerValue.StartsWith(@"(local)\")
        || sqlServerValue.StartsWith(@".\")
        || sqlServerValue.StartsWith(System.Environment.MachineName.ToLower() + @"\")
        || sqlServerValue.StartsWith(@"localhost\")
        || sqlServerValue.StartsWith(@"127.0.0.1\"))
      {
        return true;
      }

      // Exact matches cover a bare local name, e.g. "LOCALHOST" or the machine name alone.
      if (sqlServerValue == "(local)"
        || sqlServerValue == "."
        || sqlServerValue == System.Environment.MachineName.ToLower()
        || sqlServerValue == "localhost"
        || sqlServerValue == "127.0.0.1")
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Indexed by check: 0 for a failed login to the instance, 1 for a missing tablespace, 2 for
    /// too little free space.
    /// </summary>
    static string[] errorMessages = new string[]
      {
        "Invalid username/password. Connection failed to {0}.",
        "Verify tablespace '{0}' exists.",
        "Tablespace '{0}' has not enough free space. Please increase tablespace size."
      };

    /// <summary>
    /// The utility's reply must be exactly this many characters, one for each entry in
    /// errorMessages.
    /// </summary>
    static int lengthOfTestOracleConnectionUtilOutput = 3;

    
    private static bool OracleTestConnection(string assemblyVersion, string source, string systemPassword, string tablespace, double freeSpace, out string errorMessage)
    {
      errorMessage = string.Empty;

      try
      {
        // A null assembly skips the checks and returns false with an empty message.
        Assembly assembly = ReflectionUtil.LoadAssembly(PublicConstants.OracleDataAccessAssemblyName, assemblyVersion);
        if (assembly != null)
        {
          string connectionString = OracleUtil.GetSystemConnectionString(source, systemPassword);

          object connection = OracleUtil.GetOracleConnection(assembly, connectionString);
          if (connection == null)
          {
            errorMessage = string.Format(errorMessages[0], source);
            return false;
          }

          if (!OracleUtil.VerifyTablespaceExists(assembly, connection, tablespace))
          {
            errorMessage = string.Format(errorMessages[1], tablespace);
            return false;
          }

          if (freeSpace > 0)
          {
            double tablespaceUsedSpace = OracleUtil.GetTablespaceUsedSpace(assembly, connection, tablespace);
            double tablespaceMaxSize = OracleUtil.GetTablespaceMaxSize(assembly, connection, tablespace);

            // Fails when the space left is below the requirement, e.g. max 1000, used 700,
            // required 500: 300 < 500 fails.
            if (tablespaceMaxSize - tablespaceUsedSpace < freeSpace)
            {
              errorMessage = string.Format(errorMessages[2], tablespace);
              return false;
            }
          }

          return true;
        }
      }
      catch (Exception ex)
      {
        // The exception is reported through RuntimeExceptions, and its text becomes the message
        // box text.
        RuntimeExceptions.RaiseException(null, ex);
        errorMessage = ex.Message;
      }

      return false;
    }

    private static bool Oracle32TestConnection(string source, string password, string tablespace, double freeSpace, string oracleDataAccessVer, out string errorMsg)
    {
      errorMsg = string.Empty;

      string utilOutput = OracleUtil.RunOracleUtil(source, password, tablespace, freeSpace, oracleDataAccessVer);


      // Any reply that is empty or not exactly three characters is treated as a login failure.
      if (string.IsNullOrEmpty(utilOutput) || utilOutput.Length != lengthOfTestOracleConnectionUtilOutput)
      {
        errorMsg = string.Format(errorMessages[0], source);
        return false;
      }

      // With no '0' anywhere, all three checks passed. Otherwise the first '0' picks the message,
      // e.g. "110" gives the free-space message and "101" the tablespace message.
      if (utilOutput.Contains("0") == false)
      {
        return true;
      }

      if (utilOutput[0] == '0')
      {
        errorMsg = string.Format(errorMessages[0], source);
      } else if (utilOutput[1] == '0')
      {
        errorMsg = string.Format(errorMessages[1], tablespace);
      }
      else if (utilOutput[2] == '0')
      {
        errorMsg = string.Format(errorMessages[2], tablespace);
      }


      return false;
    }
    #endregion
  }
}
