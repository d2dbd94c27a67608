/*
 * Checks how installed instances are found in the registry and how default names and SQL Server
 * settings are derived. The constructor writes four instance keys under a private test root, then
 * points the registry-root parameter at that root and sets version 1.1 and revision 200 as this
 * setup's own release, so every test compares against those values. Dispose clears the MSI path
 * and deletes the root, because both outlive a single test otherwise.
 */
using System.Linq;
using System.Net;
using System.Net.Sockets;
using FenraLia.Constants;
using FenraLia.RuntimeInfo;
using FenraLia.Utils;
using Microsoft.Win32;
using Xunit;

namespace FenraLia.Tests
{
  public class InstancesTests : TestBase
  {
    private const string Root = @"SOFTWARE\FenraLiaTests";

    /// <summary>
    /// The four instances bracket this setup's 1.1 / 200: one older by version, one older by
    /// revision, one equal and one newer.
    /// </summary>
    public InstancesTests()
    {
      this.AddInstance("a", "Old", "1.0", "500", "OldSite");
      this.AddInstance("b", "Earlier", "1.1", "150", null);
      this.AddInstance("c", "Current", "1.1", "200", null);
      this.AddInstance("d", "Newer", "1.2", "1", null);
      RuntimeParameters.SetParameter(PublicConstants.RegistryRoot, Root);
      RuntimeParameters.SetParameter("version", "1.1");
      RuntimeParameters.SetParameter("revision", "200");
    }

    private void AddInstance(string key, string name, string version, string revision, string site)
    {
      RegistryKey instance = this.CreateKey(Root + "\\" + key);
      instance.SetValue("InstanceName", name);
      instance.SetValue("Version", version);
      instance.SetValue("Revision", revision);
      if (site != null)
      {
        instance.SetValue("IISSiteName", site);
      }
    }

    [Fact]
    public void InstancesOlderThanThisSetupAreListed()
    {
      // The expected list shows version deciding before revision. Old (1.0, revision 500) is
      // listed despite its higher revision, Earlier (1.1, 150) is listed because 150 is below 200,
      // and Current (1.1, 200) and Newer (1.2, 1) are left out. Sorting makes the assertion
      // independent of registry enumeration order.
      Assert.Equal(new[] { "Earlier", "Old" }, SitecoreInstances.GetExistentInstances().OrderBy(name => name));
    }

    [Fact]
    public void InstanceInfoComesFromTheMatchingKey()
    {
      // The lower-case "old" is expected to find the instance whose InstanceName is "Old".
      var info = SitecoreInstances.GetInstanceInfo("old");

      Assert.Equal("OldSite", info["Web site name: "]);
      // Key "a" has no installation directory value, and the expected entry is an empty string
      // rather than a missing key.
      Assert.Equal(string.Empty, info["Installation directory: "]);
      Assert.Empty(SitecoreInstances.GetInstanceInfo("Missing"));
    }

    [Fact]
    public void DefaultNameIsNumberedOnlyWithThePackage()
    {
      RuntimeParameters.SetParameter(PublicConstants.DefaultInstanceName, "Shop");
      RuntimeParameters.MsiDatabaseName = System.IO.Path.Combine(this.Folder, "missing.msi");
      // With no file at the MSI path, the default name comes back without a number.
      Assert.Equal("Shop", SitecoreInstances.FindNonExistingName());

      RuntimeParameters.MsiDatabaseName = System.IO.Path.Combine(this.Folder, "package.msi");
      // Only the file's existence matters to this expectation, since it is written empty.
      System.IO.File.WriteAllText(RuntimeParameters.MsiDatabaseName, string.Empty);
      Assert.Equal("Shop1", SitecoreInstances.FindNonExistingName());
    }

    [Fact]
    public void SupportedSqlServerVersionComesFromTheParameters()
    {
      RuntimeParameters.SetParameter("SC_SQLSERVER_VERSION", "10");
      RuntimeParameters.SetParameter("SC_SQLSERVER_VERSION_MINOR", "50");
      RuntimeParameters.SetParameter("SC_SQLSERVER_VERSION_BUILD", "1600");
      Assert.Equal(new System.Version(10, 50, 1600), SQLUtil.GetSupportedSqlServerVersion());
      // A null build parameter is expected to yield build 0, giving 10.50.0.
      RuntimeParameters.SetParameter("SC_SQLSERVER_VERSION_BUILD", null);
      Assert.Equal(new System.Version(10, 50, 0), SQLUtil.GetSupportedSqlServerVersion());
    }

    [Fact]
    public void ConnectionToAServerThatIsNotThereFails()
    {
      // Binding to port 0 takes a free port, and stopping the listener leaves nothing listening on
      // it, so the connection is refused quickly. The two-second timeout caps the wait.
      var listener = new TcpListener(IPAddress.Loopback, 0);
      listener.Start();
      int port = ((IPEndPoint)listener.LocalEndpoint).Port;
      listener.Stop();

      var result = SQLUtil.TestSqlServerConnection("server=localhost," + port + ";user id=sa;password=x;connection timeout=2");

      Assert.Equal(-1, result.ErrorCode);
      Assert.False(string.IsNullOrEmpty(result.ErrorMessage));

      // A password holding a separator is quoted, so the attempt still reaches the server.
      result = SQLUtil.TestSqlServerConnection("localhost," + port, "sa", "pa;ss");
      Assert.Equal(-1, result.ErrorCode);
    }

    public override void Dispose()
    {
      RuntimeParameters.MsiDatabaseName = null;
      // Passing false keeps the delete from throwing when a test left no root behind.
      Registry.LocalMachine.DeleteSubKeyTree(Root, false);
      base.Dispose();
    }
  }
}
