using System;
using System.Globalization;
using System.Reflection;
using FenraLia.Constants;
using FenraLia.Utils;

namespace FenraLia.TestOracleConnection
{
  /// <summary>
  /// Tests an Oracle connection through a 32-bit Oracle client for the 64-bit setup. The arguments
  /// are the data source, the SYSTEM password, the tablespace, the free space it needs in MB (0
  /// skips that check) and the Oracle.DataAccess version. It prints one character a check, in the
  /// order login, tablespace exists, free space: 1 when it passed, 0 when it failed or was not
  /// reached.
  /// </summary>
  public static class Program
  {
    public static void Main(string[] args)
    {
      var flags = new[] { '0', '0', '0' };
      try
      {
        Assembly assembly = ReflectionUtil.LoadAssembly(PublicConstants.OracleDataAccessAssemblyName, args[4]);
        object connection = assembly == null ? null : OracleUtil.GetOracleConnection(assembly, OracleUtil.GetSystemConnectionString(args[0], args[1]));
        if (connection != null)
        {
          flags[0] = '1';
          if (OracleUtil.VerifyTablespaceExists(assembly, connection, args[2]))
          {
            flags[1] = '1';
            double freeSpace = double.Parse(args[3], CultureInfo.InvariantCulture);
            if (freeSpace == 0 || OracleUtil.GetTablespaceMaxSize(assembly, connection, args[2]) - OracleUtil.GetTablespaceUsedSpace(assembly, connection, args[2]) >= freeSpace)
            {
              flags[2] = '1';
            }
          }
        }
      }
      catch (Exception)
      {
        // A check that throws counts as failed, like the ones after it.
      }

      Console.Write(new string(flags));
    }
  }
}
