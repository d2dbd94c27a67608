/*
 * Tests license reading and the value-history file, using small XML files written into the test's
 * own folder. License tests check that a parsed but expired license yields no general info, and
 * that a missing file, a broken file or a file with a different object Id gives an Expiration of
 * DateTime.MinValue. History tests check that values stay unique for each key, and that a
 * malformed or missing file is refused and left untouched.
 */
using System;
using System.IO;
using FenraLia.Core.Tools.DataFile;
using FenraLia.Core.Tools.License;
using FenraLia.Utils;
using Xunit;

namespace FenraLia.Tests
{
  public class LicenseAndHistoryTests : TestBase
  {
    /// <summary>
    /// Builds a minimal signed-license document whose object Id and expiration vary. A fresh GUID
    /// name lets one test write several licenses.
    /// </summary>
    private string WriteLicense(string id, string expiration)
    {
      string file = Path.Combine(this.Folder, Guid.NewGuid().ToString("N") + ".xml");
      File.WriteAllText(file,
        "<signedlicense><signature><object Id=\"" + id + "\"><license>" +
        "<expiration>" + expiration + "</expiration><licensee>Example Ltd</licensee><version>2</version>" +
        "</license></object></signature></signedlicense>");
      return file;
    }

    [Fact]
    public void ExpiredLicenseIsReadButRefused()
    {
      // The expiration uses the yyyyMMddTHHmmss form, here midnight on 1 January 2000.
      string file = this.WriteLicense("Test.License", "20000101T000000");

      License license = LicenseParser.GetLicenseExt(file, "Test.License");

      Assert.Equal(new DateTime(2000, 1, 1), license.Expiration);
      Assert.Equal("Example Ltd", license.Licensee);
      // The license parses, but GeneralInfo is expected to give nothing for it because it has
      // expired.
      Assert.Empty(LicenseParser.GeneralInfo(file, "Test.License"));
    }

    [Fact]
    public void MissingOrMalformedLicenseGivesNothing()
    {
      string malformed = Path.Combine(this.Folder, "malformed.xml");
      File.WriteAllText(malformed, "<signedlicense><signature>");

      Assert.Equal(DateTime.MinValue, LicenseParser.GetLicenseExt(Path.Combine(this.Folder, "missing.xml"), "Test.License").Expiration);
      Assert.Empty(LicenseParser.GeneralInfo(Path.Combine(this.Folder, "missing.xml"), "Test.License"));
      Assert.Equal(DateTime.MinValue, LicenseParser.GetLicenseExt(malformed, "Test.License").Expiration);
      // A license whose object Id differs from the requested one is treated the same as a missing
      // license.
      Assert.Equal(DateTime.MinValue, LicenseParser.GetLicenseExt(this.WriteLicense("Other.License", "20991231"), "Test.License").Expiration);
    }

    [Fact]
    public void HistoryKeepsDistinctValuesPerKey()
    {
      string file = Path.Combine(this.Folder, "history.xml");
      DataFile.CreateHistoryFile(file);

      Assert.True(DataFile.WriteHistory(file, "SC_SQL_SERVER", "alpha"));
      DataFile.WriteHistory(file, "SC_SQL_SERVER", "beta");
      // Writing "alpha" again must not add a second copy. The expected result keeps first-write
      // order, alpha then beta.
      DataFile.WriteHistory(file, "SC_SQL_SERVER", "alpha");
      DataFile.WriteHistory(file, "SC_OTHER", "gamma");

      Assert.Equal(new[] { "alpha", "beta" }, new DataHistory { Key = "SC_SQL_SERVER" }.GatherHistory(file));
      Assert.Equal(new[] { "gamma" }, new DataHistory { Key = "SC_OTHER" }.GatherHistory(file));
    }

    [Fact]
    public void MalformedHistoryFileIsRefused()
    {
      string file = Path.Combine(this.Folder, "history.xml");
      File.WriteAllText(file, "<DataHistory><Data>");

      Assert.False(DataFile.WriteHistory(file, "SC_SQL_SERVER", "alpha"));
      Assert.False(DataFile.WriteHistory(Path.Combine(this.Folder, "missing.xml"), "SC_SQL_SERVER", "alpha"));
      // A refused write must leave the broken file byte for byte as it was.
      Assert.Equal("<DataHistory><Data>", File.ReadAllText(file));
    }
  }
}
