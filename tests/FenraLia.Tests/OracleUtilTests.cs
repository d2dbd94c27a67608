/*
 * Tests Oracle client lookup over both the native SOFTWARE\ORACLE key and its Wow6432Node twin. A
 * client found under Wow6432Node counts as 32-bit. Dispose removes both trees so clients from one
 * test don't leak into the next.
 */
using System.IO;
using System.Linq;
using FenraLia.Utils;
using Microsoft.Win32;
using Xunit;

namespace FenraLia.Tests
{
  public class OracleUtilTests : TestBase
  {
    [Fact]
    public void ClientsAreReadFromBothRegistryViews()
    {
      this.CreateKey(@"SOFTWARE\ORACLE\Client64").SetValue("ORACLE_HOME", @"C:\oracle\client64");
      this.CreateKey(@"SOFTWARE\Wow6432Node\ORACLE\Client32").SetValue("VERSION", "11.2.0.1");

      // The DLL path is the client's ORACLE_HOME with "bin" appended.
      Assert.Equal(Path.Combine(@"C:\oracle\client64", "bin"), OracleUtil.GetOracleDllPath("Client64"));
      Assert.Equal("11.2.0.1", OracleUtil.GetOracleRegistryValue("Client32", "VERSION"));
      Assert.True(OracleUtil.IsOracle32("Client32"));
      Assert.False(OracleUtil.IsOracle32("Client64"));
      // Client32 has a VERSION but no ORACLE_HOME, so no DLL path is expected.
      Assert.Null(OracleUtil.GetOracleDllPath("Client32"));
      Assert.Null(OracleUtil.GetOracleRegistryValue("Missing", "VERSION"));
    }

    [Fact]
    public void ClientListHoldsTheClientsWithAnOracleHome()
    {
      this.CreateKey(@"SOFTWARE\ORACLE\Client64").SetValue("ORACLE_HOME", @"C:\oracle\client64");
      // This client lacks ORACLE_HOME, so the client list is expected to leave it out.
      this.CreateKey(@"SOFTWARE\ORACLE\NoHome").SetValue("VERSION", "11.2.0.1");
      this.CreateKey(@"SOFTWARE\Wow6432Node\ORACLE\Client32").SetValue("ORACLE_HOME", @"C:\oracle\client32");

      // Mono's registry keeps key names in lower case.
      Assert.Equal(new[] { "client64", "client32" }, OracleUtil.GetOracleClients().Select(client => client.ToLowerInvariant()));
    }

    [Fact]
    public void ThirtyTwoBitTestReportsEveryCheckFailedWhenTheClientCantConnect()
    {
      // One character per check, each "0" for a failure. Port 1 on localhost gives the client
      // nothing to connect to.
      Assert.Equal("000", OracleUtil.RunOracleUtil("localhost:1/none", "secret", "USERS", 100, "2.112.1.0"));
    }

    public override void Dispose()
    {
      Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\ORACLE", false);
      Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Wow6432Node\ORACLE", false);
      base.Dispose();
    }
  }
}
