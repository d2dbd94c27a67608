/*
 * Queries the local IIS installation to choose names and ids for a new site and application pool.
 * The installed major version is read from the registry each time Version is read. That version
 * picks the lookup method: reflection over a ServerManager instance for version 7 and later, or
 * IIS metabase directory entries for older versions. The site, pool and ASP.NET version lists are
 * each loaded on first access and then kept in static fields, and no code here clears them. The
 * name generators append a rising counter until the candidate is absent from those cached lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using FenraLia.Constants;
using FenraLia.RuntimeInfo;

namespace FenraLia.Utils
{
  public class IisUtil
  {

    #region Fields

    private const int IisVersion6 = 6;
    private const int IisVersion7 = 7;

    private const string DefaultName = "Sitecore";
    private const string ApplicationPoolNameSuffix = "AppPool";

    /// <summary>
    /// Lazy caches filled by the ApplicationPools, SitesIds and AspNetInstalledVersions getters.
    /// </summary>
    private static List<string> _applicationPools;
    private static Dictionary<string, long> _webSites;
    private static List<string> _aspNetVersions;
    private static object _serverManager;

    #endregion

    #region  Methods (private)   

    /// <summary>
    /// Without the MSI database file, DEFAULTINSTANCENAME is returned with no IIS check. With the
    /// file, SC_INSTANCENAME is used if no site has that name. Otherwise counting starts at 1 on
    /// the default name. For example, if "X1" and "X2" exist, the result is "X3".
    /// </summary>
    private static string FindUniqueSiteName()
    {
      var siteName = RuntimeParameters.GetStringParameter("DEFAULTINSTANCENAME");

      if (!System.IO.File.Exists(RuntimeParameters.MsiDatabaseName))
        return siteName;

      var msiInstanceName = RuntimeParameters.GetStringParameter("SC_INSTANCENAME");
      if (!WebSiteExists(msiInstanceName))
        return msiInstanceName;

      var ind = 1;
      var newName = siteName + ind;
      while (WebSiteExists(newName))
      {
        ind++;
        newName = siteName + ind;
      }

      return newName;
    }

    /// <summary>
    /// Created on first use and reused by every later ServerManager call.
    /// </summary>
    private static object ServerManager
    {
      get
      {
        return _serverManager ?? (_serverManager = new Microsoft.Web.Administration.ServerManager());
      }
    }

    /// <summary>
    /// Looks the property up by reflection and yields null when the ServerManager type has no
    /// property of that name.
    /// </summary>
    private static object GetServerManagerProperty(string propertyName)
    {
      if (ServerManager == null)
      {
        RuntimeExceptions.RaiseMessage(null, "Can't create instance of Microsoft.Web.Administration.ServerManager class");
        return null;
      }

      var prop = ServerManager.GetType().GetProperty(propertyName);
      return prop != null ? prop.GetValue(ServerManager, null) : null;
    }

    /// <summary>
    /// Returns an empty list when ApplicationPools can't be read, and skips pools whose type has no
    /// Name property.
    /// </summary>
    private static List<string> GetApplicationPoolsForIis7()
    {
      var pools = new List<string>();
      var applicationPools = GetServerManagerProperty("ApplicationPools") as IEnumerable;
      if (applicationPools != null)
      {
        pools.AddRange(
          from applicationPool in applicationPools.Cast<object>()
          select new {applicationPool, appPoolName = applicationPool.GetType().GetProperty("Name")}
            into a
            where a.appPoolName != null
            select a.appPoolName.GetValue(a.applicationPool, null).ToString());
      }

      return pools;
    }

    /// <summary>
    /// Returns -1 when the InetStp key or its MajorVersion value is missing or not an integer.
    /// Comparisons against 6 and 7 then both fail, so callers take their pre-IIS 6 branches.
    /// </summary>
    private static int GetIisVersion()
    {
      using (RegistryKey key = Registry.LocalMachine.ReadRegistryKey("SOFTWARE\\Microsoft\\InetStp"))
      {
        if ((key == null) || !key.GetValueNames().Contains("MajorVersion"))
          return -1;

        var value = key.GetValue("MajorVersion").ToString();

        int version;
        if (!String.IsNullOrEmpty(value) && int.TryParse(value, out version))
        {
          return version;
        }
        return -1;
      }
    }

    /// <summary>
    /// Dictionary.Add throws if two sites share a name, and long.Parse throws if an Id isn't
    /// numeric.
    /// </summary>
    private static Dictionary<string, long> GetSitesForIis7()
    {
      var webSites = new Dictionary<string, long>();
      var sites = GetServerManagerProperty("Sites") as IEnumerable;
      if (sites != null)
      {
        foreach (var site in sites)
        {
          var prop = site.GetType().GetProperty("Name");
          var propId = site.GetType().GetProperty("Id");
          if (prop != null && propId != null)
            webSites.Add(prop.GetValue(site, null).ToString(),
                               long.Parse(propId.GetValue(site, null).ToString()));
        }
      }
      return webSites;
    }

    /// <summary>
    /// On version 7 and later it returns early without the timing message. On the metabase path, an
    /// exception is reported and whatever was collected so far is returned.
    /// </summary>
    private static List<string> GetApplicationPools()
    {
      var startTicks = DateTime.Now.Ticks;

      if (Version >= IisVersion7)
        return GetApplicationPoolsForIis7();

      var result = new List<string>();
      var w3svcEntry = new DirectoryEntry("IIS://" + Environment.MachineName + "/w3svc");
      try
      {
        result.AddRange(w3svcEntry.Children.Cast<DirectoryEntry>().Where(childEntry => childEntry.SchemaClassName == "IIsApplicationPools").SelectMany(childEntry => childEntry.Children.Cast<DirectoryEntry>(), (childEntry, de) => de.Name));
      }
      catch (Exception ex)
      {
        RuntimeExceptions.RaiseException(null, ex);
      }
      RuntimeExceptions.RaiseMessage(null, "GetApplicationPools: " + new TimeSpan(DateTime.Now.Ticks - startTicks).TotalMilliseconds);
      return result;
    }

    private static Dictionary<string, long> GetWebSites()
    {
      var result = new Dictionary<string, long>();

      if (Version >= IisVersion7)
      {
        var webSites7 = GetSitesForIis7();
        if (webSites7 != null)
          return webSites7;
      }

      try
      {
        // In the metabase, each IIsWebServer entry's Name holds its numeric id and ServerComment
        // holds the display name.
        var w3svcEntry = new DirectoryEntry("IIS://" + Environment.MachineName + "/w3svc");
        foreach (DirectoryEntry childEntry in w3svcEntry.Children)
        {
          if (childEntry.SchemaClassName == "IIsWebServer")
          {
            // A duplicate display name or a non-numeric id throws here. The catch below then
            // reports it and keeps the sites added before it.
            result.Add(childEntry.Properties["ServerComment"][0].ToString(), long.Parse(childEntry.Name));
          }
        }
      }
      catch (Exception ex)
      {
        RuntimeExceptions.RaiseException(null, ex);
      }

      return result;
    }

    #endregion

    #region  Methods (public)  

    public static bool WebSiteExists(string name)
    {
      return SitesIds.ContainsKey(name);
    }

    public static bool ApplicationPoolExists(string name)
    {
      // Matching ignores case, so "Pool1" and "POOL1" count as the same pool.
      return ApplicationPools != null && ApplicationPools.FirstOrDefault(x => String.Compare(x, name, true) == 0) != null;
    }

    public static List<string> GetAspNetInstalledVersions()
    {
      var result = new List<string>();
      var key = Registry.LocalMachine.ReadRegistryKey(@"SOFTWARE\Microsoft\ASP.NET");
      if (key != null && key.SubKeyCount > 0)
      {
        // Keeps only subkey names ending in 4.0.30319 followed by a numeric part.
        result.AddRange(key.GetSubKeyNames().Where(value => Regex.IsMatch(value, @"4\.0\.30319\.[0-9]+$")));
      }

      return result;
    }

    /// <summary>
    /// With no IisSiteName and prefix "Sitecore", it tries "Sitecore1AppPool", then
    /// "Sitecore2AppPool" and so on. If IisSiteName is set but its pool name is taken, the next try
    /// is prefix plus 2, not a variant of the site name.
    /// </summary>
    public static string GetNewAppPoolName()
    {
      var prefix = RuntimeParameters.GetStringParameter(PublicConstants.DefaultInstanceName);
      if (String.IsNullOrEmpty(prefix))
      {
        prefix = IisUtil.DefaultName;
      }

      var appPoolName = RuntimeParameters.GetStringParameter(PublicConstants.IisSiteName);
      if (!String.IsNullOrEmpty(appPoolName))
      {
        appPoolName = appPoolName + ApplicationPoolNameSuffix;
      }
      else
      {
        appPoolName = prefix + "1" + ApplicationPoolNameSuffix;
      }

      var i = 1;
      // The lookup ignores case, as IIS does.
      while (ApplicationPoolExists(appPoolName))
      {
        i++;
        appPoolName = prefix + i + ApplicationPoolNameSuffix;
      }
      return appPoolName;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Returns the highest existing id plus one on IIS 6 or later. On older or unknown versions it
    /// returns the highest id unchanged, and 0 when no sites are known.
    /// </summary>
    public static long GetUniqueSiteID()
    {
      if ((SitesIds != null) && (SitesIds.Count > 0))
        return SitesIds.Max(x => x.Value) + (Version >= IisVersion6 ? 1 : 0);
      return 0;
    }

    /// <summary>
    /// Version below 6, including the -1 unknown case, yields the fixed name "Default Web Site".
    /// </summary>
    public static string DefaultSiteName
    {
      get
      {
        if (Version >= IisVersion6)
        {

          return FindUniqueSiteName();
        }

        return "Default Web Site";
      }
    }

    public static string DefaultAppPoolName
    {
      get { return GetNewAppPoolName(); }
    }

    public static bool IsIis7
    {
      get
      {
        return Version >= IisVersion7;
      }
    }

    public static bool IsIis6OrLater
    {
      get { return Version >= IisVersion6; }
    }

    /// <summary>
    /// Not cached: every read, including each IsIis7 or IsIis6OrLater check, opens the registry
    /// again.
    /// </summary>
    public static int Version
    {
      get
      {
        return GetIisVersion();
      }
    }

    public static Dictionary<string, long> SitesIds
    {
      get { return _webSites ?? (_webSites = GetWebSites()); }
    }

    public static List<string> ApplicationPools
    {
      get { return _applicationPools ?? (_applicationPools = GetApplicationPools()); }
    }

    public static List<string> AspNetInstalledVersions
    {
      get { return _aspNetVersions ?? (_aspNetVersions = GetAspNetInstalledVersions()); }
    }

    /// <summary>
    /// True once at least one 4.0.30319 registration was found under the ASP.NET registry key.
    /// </summary>
    public static bool IsAspNetInstalled
    {
      get { return AspNetInstalledVersions != null && AspNetInstalledVersions.Count > 0; }
    }

    #endregion

  }
}
