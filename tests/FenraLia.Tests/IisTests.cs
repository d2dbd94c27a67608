/*
 * Runs IISConfigurationAction and IisUtil against the sites and application pools that
 * ServerManager reads from IIS's applicationHost.config. The checks expect a site named Shop1 and
 * a pool named defaultapppool to be listed there. They then check the defaults derived from those
 * entries and stored in RuntimeParameters.
 */
using FenraLia.Actions;
using FenraLia.Constants;
using FenraLia.RuntimeInfo;
using FenraLia.Utils;
using Xunit;

namespace FenraLia.Tests
{
  public class IisTests : TestBase
  {
    [Fact]
    public void ConfigurationActionFillsTheSiteDefaultsFromIis()
    {
      // The site name is the action's only input. The pool name, pipeline mode, header, port and
      // site id are all filled in from it.
      RuntimeParameters.SetParameter(PublicConstants.IisSiteName, "Web1");

      Assert.True(new IISConfigurationAction().Perform());

      Assert.Equal("Web1AppPool", RuntimeParameters.GetStringParameter(PublicConstants.IisAppPoolName));
      Assert.Equal("1", RuntimeParameters.GetStringParameter(PublicConstants.IntegratedPipelineMode));
      Assert.Equal("Web1", RuntimeParameters.GetStringParameter(PublicConstants.IisSiteHeader));
      Assert.Equal("80", RuntimeParameters.GetStringParameter(PublicConstants.IisSitePort));
      Assert.Equal("6", RuntimeParameters.GetStringParameter("SC_IISSITE_ID"));
    }

    [Fact]
    public void ConfigurationActionFailsWithoutASiteName()
    {
      // With no site name set, the action fails and stores no port.
      Assert.False(new IISConfigurationAction().Perform());
      Assert.Null(RuntimeParameters.GetParameter(PublicConstants.IisSitePort));
    }

    [Fact]
    public void SitesAndPoolsComeFromApplicationHostConfig()
    {
      Assert.True(IisUtil.WebSiteExists("Shop1"));
      Assert.False(IisUtil.WebSiteExists("Shop2"));
      Assert.True(IisUtil.ApplicationPoolExists("defaultapppool"));
      // The first free pool name after the taken Shop1AppPool is numbered from the default name.
      RuntimeParameters.SetParameter(PublicConstants.DefaultInstanceName, "Shop");
      RuntimeParameters.SetParameter(PublicConstants.IisSiteName, "Shop1");
      Assert.Equal("Shop2AppPool", IisUtil.DefaultAppPoolName);
    }
  }
}
