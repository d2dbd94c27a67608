/*
 * Supplies default IIS settings for a site that has a name. On IIS 6 or later it adds integrated
 * pipeline mode and an app pool named after the site; it also sets the host header, port and .NET
 * version when they are unset, then always adds a fresh unique site ID. Without a site name it
 * reports a message and returns false.
 */
using FenraLia.Constants;
using FenraLia.Core.Intefaces;
using FenraLia.RuntimeInfo;
using FenraLia.Utils;

namespace FenraLia.Actions
{
  public class IISConfigurationAction : IAction
  {
    #region IAction Members

    public bool Perform()
    {
      RuntimeParameter iisWebsiteName = RuntimeParameters.GetParameter(PublicConstants.IisSiteName);
      RuntimeParameter iisApplicationPoolName = RuntimeParameters.GetParameter(PublicConstants.IisAppPoolName);
      RuntimeParameter siteHeader = RuntimeParameters.GetParameter(PublicConstants.IisSiteHeader);
      RuntimeParameter webSitePort = RuntimeParameters.GetParameter(PublicConstants.IisSitePort);
      RuntimeParameter netVersion = RuntimeParameters.GetParameter(PublicConstants.NetVersion);
      
      if (iisWebsiteName == null)
      {
        RuntimeExceptions.RaiseMessage(null, "IISConfigurationAction:website name parameter is null");
        return false;
      }

      if (IisUtil.IsIis6OrLater)
      {
        RuntimeParameters.AddParameter(new RuntimeParameter(PublicConstants.IntegratedPipelineMode, "1"));

        if (iisApplicationPoolName == null)
        {
          // For a site named Site1, the default pool is Site1AppPool.
          RuntimeParameters.AddParameter(new RuntimeParameter(PublicConstants.IisAppPoolName, iisWebsiteName.Value + "AppPool"));
        }
      }

      if (siteHeader == null)
      {
        // The header defaults to the site name on IIS 6 or later and to the localhost constant on
        // older IIS.
        RuntimeParameters.AddParameter(new RuntimeParameter(PublicConstants.IisSiteHeader, IisUtil.IsIis6OrLater ? iisWebsiteName.Value : PublicConstants.Localhost));
      }

      if (webSitePort == null)
      {
        RuntimeParameters.AddParameter(new RuntimeParameter(PublicConstants.IisSitePort, PublicConstants.DefaultWebSitePort));
      }

      if (netVersion == null)
      {
        RuntimeParameters.AddParameter(new RuntimeParameter(PublicConstants.NetVersion, "4"));
      }

      RuntimeParameters.AddParameter(new RuntimeParameter(PublicConstants.IisSiteID, IisUtil.GetUniqueSiteID()));

      return true;
    }

    #endregion
  }
}
