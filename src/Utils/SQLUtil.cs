using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Linq;
using System.ServiceProcess;

using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Win32;

namespace FenraLia.Utils
{
  /// <summary>
  /// Finds local SQL Server instances and checks a server's connection, version, locality and
  /// sysadmin membership.
  /// </summary>
  public class SQLUtil
  {
    #region Constants

    private const string sqlRegistryKey = @"SOFTWARE\Microsoft\Microsoft SQL Server";
    private const string sqlRegistryKey6432 = @"SOFTWARE\Wow6432Node\Microsoft\Microsoft SQL Server";
    private const string defaultInstanceName = "MSSQLSERVER";

    #endregion

    #region Fields

    /// <summary>
    /// Filled once at type initialization. Services started later are not listed.
    /// </summary>
    private static readonly IList<string> installedSQLInstances = GetInstalledInstances();

    #region Properties

    public IList<string> SQLInstances
    {
      get
      {
        return installedSQLInstances;
      }
    }

    #endregion
    #region Static methods
    public static string[] GetInstalledInstances()
    {
      // Reads InstalledInstances under both the native and the Wow6432Node keys, and keeps those
      // with a subkey and a running service. Each is then prefixed with "(local)\", and the
      // default instance becomes "(local)". A name found under both keys is listed twice.
      List<string> result = new List<string>();
      RegistryKey key = Microsoft.Win32.Registry.LocalMachine.ReadRegistryKey(sqlRegistryKey);
      if (key != null)
      {
        string[] names = ReadInstalledInstances(key);
        if (names != null && names.Length > 0)
        {
          result.AddRange(names);
        }
        key.Close();
      }
      key = Registry.LocalMachine.OpenSubKey(sqlRegistryKey6432, RegistryKeyPermissionCheck.ReadSubTree);

      if (key != null)
      {
        string[] names = ReadInstalledInstances(key);
        if (names != null && names.Length > 0)
        {
          result.AddRange(names);
        }
        key.Close();
      }
      AddLocalPrefix(result);
      return result.ToArray();
    }

    public static bool IsInstanceStarted(string name)
    {
      // A named instance runs as the service "MSSQL$<name>", the default instance as
      // "MSSQLSERVER". It counts only while that service is Running, and the name is matched
      // ignoring case.
      string serviceName = string.Equals(name, defaultInstanceName, StringComparison.OrdinalIgnoreCase) ? name : "MSSQL$" + name;
      ServiceController[] controllers = ServiceController.GetServices();
      return controllers.Any(controller =>
        controller.ServiceName.Equals(serviceName, StringComparison.CurrentCultureIgnoreCase) && controller.Status == ServiceControllerStatus.Running);

    }
    /// <summary>
    /// Gets the servers.
    /// </summary>
    /// <param name="local">if set to <c>true</c> [local].</param>
    public static List<string> GetServers(bool local)
    {
      // Enumerates SQL Server instances visible on the network, which can take several seconds.
      // With local set, only rows for this machine are kept. This machine's name is shown as
      // "(local)".
      DataTable dt = SqlDataSourceEnumerator.Instance.GetDataSources();
      List<string> result = new List<string>();
      string name = Environment.MachineName;
      foreach (DataRow r in dt.Rows)
      {
        string svr = r["ServerName"].ToString();
        string instance = r["InstanceName"].ToString();
        if (local)
        {
          if (svr.ToLower() != name.ToLower())
          {
            continue;
          }
        }
        if (svr.ToLower() == name.ToLower())
        {
          svr = "(local)";
        }
        var val = string.IsNullOrEmpty(instance) ? svr : string.Format("{0}\\{1}", svr, instance);
        var version = r["Version"].ToString();
        Version actualversion = string.IsNullOrEmpty(version) ? new Version() : new Version(version);
        // Skips an entry already in the list, and any below the supported version.
        if (result.All(x => x.ToLower() != val.ToLower()) && actualversion >= GetSupportedSqlServerVersion())
        {
          result.Add(val);
        }
      }

      return result;
    }

    /// <summary>
    /// Built from the SC_SQLSERVER_VERSION, SC_SQLSERVER_VERSION_MINOR and
    /// SC_SQLSERVER_VERSION_BUILD parameters; e.g. 11, 0 and 2100 give 11.0.2100.
    /// </summary>
    public static Version GetSupportedSqlServerVersion()
    {
      var major = RuntimeInfo.RuntimeParameters.GetIntParameter(@"SC_SQLSERVER_VERSION") ?? 0;
      var minor = RuntimeInfo.RuntimeParameters.GetIntParameter(@"SC_SQLSERVER_VERSION_MINOR") ?? 0;
      var build = RuntimeInfo.RuntimeParameters.GetIntParameter(@"SC_SQLSERVER_VERSION_BUILD") ?? 0;

      return new Version(major, minor, build);
    }

    /// <summary>
    /// Databases the exists.
    /// </summary>
    /// <param name="connection">The connection.</param>
    /// <param name="databaseName">Name of the database.</param>
    public static bool DatabaseExists(SqlConnection connection, string databaseName)
    {
      if (connection.State == ConnectionState.Open && !String.IsNullOrEmpty(databaseName))
      {
        try
        {
          // db_id returns NULL for an unknown name, which reads as an empty string, so true means
          // an id came back. Returns false on a closed connection, an empty name or an error.
          var commandString = "select db_id(@databaseName)";

          SqlCommand cmd = new SqlCommand(commandString, connection);
          cmd.Parameters.Add("@databaseName", SqlDbType.NVarChar, 128).Value = databaseName;
          cmd.Prepare();
          SqlDataReader reader = cmd.ExecuteReader();
          while (reader.Read())
          {
            if (!String.IsNullOrEmpty(reader[0].ToString()))
            {
              reader.Close();
              return true;
            }
          }
          reader.Close();
          cmd.Cancel();
        }
        catch (Exception ex)
        {
          RuntimeInfo.RuntimeExceptions.RaiseException(null, ex);
        }
      }

      return false;
    }

    /// <summary>
    /// Gets the SQL server connection.
    /// </summary>
    /// <param name="server">The server.</param>
    /// <param name="userName">Name of the user.</param>
    /// <param name="password">The password.</param>
    public static SqlConnection GetSqlServerConnection(string server, string userName, string password)
    {
      // Uses SQL Server authentication with a 10-second connect timeout. Returns null after
      // reporting the exception when Open fails. The caller owns the returned open connection and
      // must close it.
      SqlConnection sqlConnection = new SqlConnection(GetConnectionString(server, userName, password));
      try
      {
        sqlConnection.Open();
        return sqlConnection;
      }
      catch (Exception ex)
      {
        RuntimeInfo.RuntimeExceptions.RaiseException(null, ex);
      }

      return sqlConnection.State == ConnectionState.Open ? sqlConnection : null;
    }

    /// <summary>
    /// Gets the users roles.
    /// </summary>
    /// <param name="sqlConnection">The SQL connection.</param>
    /// <param name="accountName">Name of the account.</param>
    public static List<string> GetUsersRoles(SqlConnection sqlConnection, string accountName)
    {
      var statuses = new List<string>();
      if (sqlConnection != null && !string.IsNullOrEmpty(accountName) && sqlConnection.State == ConnectionState.Open)
      {
        // Names of the server roles held by the login named accountName. The list is empty when no
        // such login exists or it holds no role.
        var commandString = "select name from sys.server_principals " +
                            "where principal_id in " +
                            "(select role_principal_id from sys.server_role_members " +
                            "where member_principal_id in(" +
                            "select principal_id from sys.server_principals " +
                            "where Name=@accountName))";
        SqlCommand cmd = new SqlCommand(commandString, sqlConnection);
        cmd.Parameters.Add("@accountName", SqlDbType.NVarChar, 128).Value = accountName;
        cmd.Prepare();
        SqlDataReader reader = cmd.ExecuteReader();
        while (reader.Read())
        {
          statuses.Add(reader[0].ToString());
        }
        reader.Close();
        cmd.Cancel();
      }

      return statuses;
    }

    /// <summary>
    /// Tests the SQL server connection.
    /// </summary>
    /// <param name="connectionString">The connection string.</param>
    public static SqlConnectionResult TestSqlServerConnection(string connectionString)
    {
      return TestSqlServerConnection(connectionString, null, false, false); 
    }

    /// <summary>
    /// Tests the SQL server connection.
    /// </summary>
    /// <param name="server">The server.</param>
    /// <param name="userName">Name of the user.</param>
    /// <param name="password">The password.</param>
    public static SqlConnectionResult TestSqlServerConnection(string server, string userName, string password)
    {
      // Builds the same SQL-login string as GetSqlServerConnection; this overload only checks that
      // it opens.
      return TestSqlServerConnection(GetConnectionString(server, userName, password));
    }

    /// <summary>
    /// Tests the SQL server connection.
    /// </summary>
    /// <param name="server">The server.</param>
    /// <param name="userName">Name of the user.</param>
    /// <param name="password">The password.</param>
    /// <param name="verifyUserIsSysadmin">The verify user is sysadmin param.</param>
    public static SqlConnectionResult TestSqlServerConnection(string server, string userName, string password, bool verifyUserIsSysadmin)
    {
      return TestSqlServerConnection(GetConnectionString(server, userName, password), userName, verifyUserIsSysadmin, false);
    }

    /// <summary>
    /// Tests the SQL server connection.
    /// </summary>
    /// <param name="connectionString">The connection string.</param>
    /// <param name="userName">Name of the user.</param>
    /// <param name="verifyUserSysadmin">The verify user sysadmin.</param>
    /// <param name="verifyInstanceLocal">The verify instance local.</param>
    public static SqlConnectionResult TestSqlServerConnection(string connectionString, string userName, bool verifyUserSysadmin, bool verifyInstanceLocal)
    {
      // Checks run in order: open, then locality, then version and sysadmin. A locality failure
      // returns 3 at once. Code 1 is set only when userName is given. Code 2 carries the server's
      // version string in ErrorMessage. Any exception gives -1 with its message.
      var result = 0;
      var message = string.Empty;

      var connection = new SqlConnection(connectionString);

      try
      {
        connection.Open();
        if (verifyInstanceLocal)
        {
          if (!IsLocal(connection))
          {
            connection.Close();
            return new SqlConnectionResult(3, null);
          }
        }

        if (verifyUserSysadmin)
        {
          string version;
          if (ValidateSqlVersion(connection, out version))
          {
            if(!string.IsNullOrEmpty(userName))
            {
              var statuses = GetUsersRoles(connection, userName);
              if (!statuses.Contains("sysadmin"))
              {
                result = 1;
              }
            }
          }
          else
          {
            result = 2;
            message = version;
          }
        }

        connection.Close();
      }
      catch (Exception ex)
      {
        connection.Close();
        result = -1;
        message = ex.Message;
        RuntimeInfo.RuntimeExceptions.RaiseException(null, ex);
      }

      return new SqlConnectionResult(result, message);
    }

    #endregion

    public static bool IsLocal(SqlConnection connection)
    {
      var localMachine = ExecuteSqlCommand(connection, "SELECT SERVERPROPERTY('MachineName')");

      // SERVERPROPERTY('MachineName') must start with this computer's name, compared ignoring
      // case.
      return !string.IsNullOrEmpty(localMachine) && localMachine.ToLower().StartsWith(Environment.MachineName.ToLower());
    }

    public static bool ValidateSqlVersion(SqlConnection connection, out string version)
    {
      bool valid = false;
      version = string.Empty;
      if (connection != null)
      {
        version = ExecuteSqlCommand(connection, "SELECT SERVERPROPERTY('productversion')");
        // productversion, e.g. "11.0.2100.60", is parsed as a Version and must be at least the
        // supported version.
        valid = (new Version(version) >= GetSupportedSqlServerVersion());
      }
      return valid;
    }

    private static void AddLocalPrefix(List<string> values)
    {
      if (values == null)
      {
        return;
      }
      for (int i = 0; i < values.Count; i++)
      {
        // The registry holds bare instance names. The prefix gives the "(local)\NAME" form used as
        // a server name; the default instance is plain "(local)".
        values[i] = string.Equals(values[i], defaultInstanceName, StringComparison.OrdinalIgnoreCase) ? "(local)" : "(local)\\" + values[i];
      }      
    }

    /// <summary>
    /// A SQL Server login with a 10-second connect timeout. The builder quotes a value that holds a
    /// separator, such as a password with ';'.
    /// </summary>
    private static string GetConnectionString(string server, string userName, string password)
    {
      SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
      builder.UserID = userName ?? string.Empty;
      builder.Password = password ?? string.Empty;
      builder.DataSource = server ?? string.Empty;
      builder.ConnectTimeout = 10;
      return builder.ConnectionString;
    }

    private static string[] ReadInstalledInstances(RegistryKey rootKey)
    {
      // Returns null when the value is missing or is not REG_MULTI_SZ. Callers treat null as no
      // instances.
      if (rootKey == null || !rootKey.GetValueNames().Contains("InstalledInstances"))
      {
        return null;
      }

      var valueKind = rootKey.GetValueKind("InstalledInstances");

      if (valueKind == RegistryValueKind.MultiString)
      {
        return ValidateSqlInstances(rootKey, rootKey.GetValue("InstalledInstances") as string[]);
      }

      return null;
    }

    /// <summary>
    /// Validates the SQL instances.
    /// </summary>
    /// <param name="rootKey">The root key.</param>
    /// <param name="instances">The instances.</param>
    private static string[] ValidateSqlInstances(RegistryKey rootKey, string[] instances)
    {
      if (rootKey == null || instances == null)
      {
        return instances;
      }
      // Keeps an instance only when its subkey under the SQL Server key opens and its service is
      // running.
      return
        (from value in instances
         select new { value = value, instanceKey = rootKey.OpenSubKey(value) } into a
         where a.instanceKey != null && IsInstanceStarted(a.value)
         select a.value).ToArray();
    }

    /// <summary>
    /// Executes the SQL command.
    /// </summary>
    /// <param name="connection">The connection.</param>
    /// <param name="commandString">The command string.</param>
    private static string ExecuteSqlCommand(SqlConnection connection, string commandString)
    {
      // Returns the first column of the first row as text. Returns null when there is no row or no
      // connection.
      if (connection == null)
      {
        return null;
      }
      SqlCommand cmd = new SqlCommand(commandString, connection);
      cmd.Prepare();

      SqlDataReader reader = cmd.ExecuteReader();
      string result = reader.Read() ? reader[0].ToString() : null;

      reader.Close();
      cmd.Cancel();
      return result;
    }

    #endregion
  }
}
