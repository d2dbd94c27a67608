using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;
using FenraLia.RuntimeInfo;

namespace FenraLia.Utils
{
  /// <summary>
  /// Oracle clients from the registry, one subkey a client under HKLM\SOFTWARE\ORACLE (32-bit
  /// clients under SOFTWARE\Wow6432Node\ORACLE), and connections through the client's
  /// Oracle.DataAccess assembly, reached by reflection.
  /// </summary>
  public static class OracleUtil
  {
    private const string OracleRegistryKey = @"SOFTWARE\ORACLE\";
    private const string Oracle32RegistryKey = @"SOFTWARE\Wow6432Node\ORACLE\";
    private const string TestOracleConnectionExe = "TestOracleConnection.exe";

    /// <summary>
    /// The clients of both registry views that have an ORACLE_HOME.
    /// </summary>
    public static List<string> GetOracleClients()
    {
      var clients = new List<string>();
      foreach (var root in new[] { OracleRegistryKey, Oracle32RegistryKey })
      {
        var key = Registry.LocalMachine.OpenSubKey(root);
        if (key != null)
        {
          clients.AddRange(key.GetSubKeyNames().Where(client => key.OpenSubKey(client).GetValue("ORACLE_HOME") != null && !clients.Contains(client)));
        }
      }

      return clients;
    }

    /// <summary>
    /// Null when the client or the value is not registered.
    /// </summary>
    public static string GetOracleRegistryValue(string client, string name)
    {
      var key = Registry.LocalMachine.ReadRegistryKey(OracleRegistryKey + client);
      var value = key != null ? key.GetValue(name) : null;
      return value != null ? value.ToString() : null;
    }

    public static string GetOracleDllPath(string client)
    {
      var oracleHome = GetOracleRegistryValue(client, "ORACLE_HOME");
      return string.IsNullOrEmpty(oracleHome) ? null : Path.Combine(oracleHome, "bin");
    }

    /// <summary>
    /// True when the client is registered in the 32-bit view only.
    /// </summary>
    public static bool IsOracle32(string client)
    {
      return Registry.LocalMachine.OpenSubKey(OracleRegistryKey + client) == null
             && Registry.LocalMachine.OpenSubKey(Oracle32RegistryKey + client) != null;
    }

    /// <summary>
    /// SYSTEM's connection string to the source, with a 10-second timeout. The builder quotes a
    /// value that holds a separator, such as a password with ';'.
    /// </summary>
    public static string GetSystemConnectionString(string source, string systemPassword)
    {
      var builder = new DbConnectionStringBuilder();
      builder["User Id"] = "SYSTEM";
      builder["Password"] = systemPassword;
      builder["Data Source"] = source;
      builder["Connection Timeout"] = 10;
      return builder.ConnectionString;
    }

    /// <summary>
    /// Opens a connection of the given Oracle.DataAccess assembly. Null, after the error is
    /// reported, when it can't open.
    /// </summary>
    public static object GetOracleConnection(Assembly assembly, string connectionString)
    {
      try
      {
        var connection = (IDbConnection)assembly.CreateInstance("Oracle.DataAccess.Client.OracleConnection");
        connection.ConnectionString = connectionString;
        connection.Open();
        return connection;
      }
      catch (Exception ex)
      {
        RuntimeExceptions.RaiseException(null, ex);
      }

      return null;
    }

    public static bool VerifyTablespaceExists(Assembly assembly, object connection, string tablespace)
    {
      return Convert.ToInt32(ExecuteScalar(assembly, connection, "SELECT COUNT(*) FROM DBA_TABLESPACES WHERE TABLESPACE_NAME = UPPER(:tablespace)", tablespace)) > 0;
    }

    /// <summary>
    /// The space the tablespace's segments take, in MB.
    /// </summary>
    public static double GetTablespaceUsedSpace(Assembly assembly, object connection, string tablespace)
    {
      return Convert.ToDouble(ExecuteScalar(assembly, connection, "SELECT NVL(SUM(BYTES), 0) / 1048576 FROM DBA_SEGMENTS WHERE TABLESPACE_NAME = UPPER(:tablespace)", tablespace));
    }

    /// <summary>
    /// The size the tablespace's data files may grow to, in MB.
    /// </summary>
    public static double GetTablespaceMaxSize(Assembly assembly, object connection, string tablespace)
    {
      return Convert.ToDouble(ExecuteScalar(assembly, connection, "SELECT NVL(SUM(GREATEST(BYTES, MAXBYTES)), 0) / 1048576 FROM DBA_DATA_FILES WHERE TABLESPACE_NAME = UPPER(:tablespace)", tablespace));
    }

    /// <summary>
    /// Runs the 32-bit test program beside this one and returns what it prints, trimmed, or an
    /// empty string when it can't run.
    /// </summary>
    public static string RunOracleUtil(string source, string password, string tablespace, double freeSpace, string version)
    {
      try
      {
        var startInfo = new ProcessStartInfo
        {
          FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, TestOracleConnectionExe),
          Arguments = string.Format(CultureInfo.InvariantCulture, "\"{0}\" \"{1}\" \"{2}\" {3} \"{4}\"", source, password, tablespace, freeSpace, version),
          UseShellExecute = false,
          CreateNoWindow = true,
          RedirectStandardOutput = true
        };
        using (var process = Process.Start(startInfo))
        {
          var output = process.StandardOutput.ReadToEnd();
          process.WaitForExit();
          return output.Trim();
        }
      }
      catch (Exception ex)
      {
        RuntimeExceptions.RaiseException(null, ex);
      }

      return string.Empty;
    }

    private static object ExecuteScalar(Assembly assembly, object connection, string commandText, string tablespace)
    {
      var command = (IDbCommand)assembly.CreateInstance("Oracle.DataAccess.Client.OracleCommand");
      command.Connection = (IDbConnection)connection;
      command.CommandText = commandText;
      var parameter = command.CreateParameter();
      parameter.ParameterName = "tablespace";
      parameter.Value = tablespace;
      command.Parameters.Add(parameter);
      return command.ExecuteScalar();
    }
  }
}
