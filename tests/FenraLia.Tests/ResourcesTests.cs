/*
 * Checks installer resource strings and the labelled summaries that RuntimeParametersHelper builds
 * from the shared parameters. The theory matches each message's composite-format placeholders
 * against the number of arguments its callers pass. The fact seeds a full SQL Server setup and
 * looks up the folder and IIS summary entries by their resource labels.
 */
using FenraLia.Constants;
using FenraLia.RuntimeInfo;
using FenraLia.Utils;
using Xunit;

namespace FenraLia.Tests
{
  public class ResourcesTests : TestBase
  {
    [Theory]
    [InlineData("InstallationLimitOfProductMessage", 2)]
    [InlineData("OSCompatibilityActionWarningText", 1)]
    [InlineData("RemoveInstanceMessage", 1)]
    [InlineData("SQLConnectionAttemptErrorMessage", 1)]
    [InlineData("ErrorSearchingUsers", 1)]
    [InlineData("IISNotStartedWarning", 0)]
    public void MessagesTakeTheArgumentsTheirCallersPass(string key, int arguments)
    {
      string text = ResourcesUtil.GetResourceValue(key);

      Assert.False(string.IsNullOrEmpty(text));
      // Checks placeholders {0} through {2}, so both missing and extra ones fail: with 2
      // arguments, "{0}" and "{1}" must appear and "{2}" must not.
      for (int i = 0; i < 3; i++)
      {
        Assert.Equal(i < arguments, text.Contains("{" + i + "}"));
      }
    }

    [Fact]
    public void FolderAndIisSummariesAreLabelledFromResources()
    {
      RuntimeParameters.SetParameter(PublicConstants.FullMode, "1");
      RuntimeParameters.SetParameter(PublicConstants.DatabaseType, PublicConstants.MsSql);
      RuntimeParameters.SetParameter(PublicConstants.InstallLocation, "/inst");
      RuntimeParameters.SetParameter(PublicConstants.DataFolder, "/inst/Data");
      RuntimeParameters.SetParameter(PublicConstants.DatabaseFolder, "/db");
      RuntimeParameters.SetParameter(PublicConstants.MdfFilesFolder, "/db/MDF");
      RuntimeParameters.SetParameter(PublicConstants.LdfFilesFolder, "/logs/LDF");
      RuntimeParameters.SetParameter(PublicConstants.IisAppPoolName, "Pool1");
      RuntimeParameters.SetParameter(PublicConstants.IisSitePort, "8080");

      // Data appears relative to the install folder ("/inst/Data" gives "/Data") and MDF relative
      // to the database folder ("/db/MDF" gives "/MDF"), while LDF, which lies outside both, stays
      // absolute.
      var folders = RuntimeParametersHelper.GetFoldersInfo();
      var iis = RuntimeParametersHelper.GetIISConfigurationInfo();

      Assert.Equal("/Data", folders[ResourcesUtil.GetResourceValue("AdvancedFolderWindowDataText")]);
      Assert.Equal("/db", folders[ResourcesUtil.GetResourceValue("AdvancedFolderWindowDatabaseText")]);
      Assert.Equal("/MDF", folders[ResourcesUtil.GetResourceValue("AdvancedFolderWindowMDFText")]);
      Assert.Equal("/logs/LDF", folders[ResourcesUtil.GetResourceValue("AdvancedFolderWindowLDFText")]);
      Assert.Equal("Pool1", iis[ResourcesUtil.GetResourceValue("ApplicationPoolNameText")]);
      Assert.Equal("8080", iis[ResourcesUtil.GetResourceValue("WebSitePortText")]);
      // The IIS summary holds exactly the pool name and the port.
      Assert.Equal(2, iis.Count);

      // Without a database type, a database folder that doesn't hold the MDF folder isn't shown.
      RuntimeParameters.RemoveParameter(PublicConstants.DatabaseType);
      // "/disk/MDF" lies outside "/db", and with no database type the database folder entry must
      // then be omitted.
      RuntimeParameters.SetParameter(PublicConstants.MdfFilesFolder, "/disk/MDF");
      Assert.False(RuntimeParametersHelper.GetFoldersInfo().ContainsKey(ResourcesUtil.GetResourceValue("AdvancedFolderWindowDatabaseText")));
    }
  }
}
