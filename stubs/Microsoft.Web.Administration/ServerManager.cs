// Stand-in for IIS's Microsoft.Web.Administration assembly, which ships with IIS and is not to be
// had here. It reads the sites and application pools from IIS's applicationHost.config and offers
// only the members that FenraLia reads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Microsoft.Web.Administration
{
  public class Site
  {
    public string Name { get; set; }

    public long Id { get; set; }
  }

  public class ApplicationPool
  {
    public string Name { get; set; }
  }

  public class ServerManager
  {
    private readonly List<Site> sites = new List<Site>();
    private readonly List<ApplicationPool> applicationPools = new List<ApplicationPool>();

    public ServerManager()
    {
      string config = Path.Combine(Environment.GetEnvironmentVariable("windir") ?? string.Empty, "System32", "inetsrv", "config", "applicationHost.config");
      if (!File.Exists(config))
      {
        return;
      }

      var document = new XmlDocument { XmlResolver = null };
      document.Load(config);
      foreach (XmlElement site in document.SelectNodes("//sites/site"))
      {
        this.sites.Add(new Site { Name = site.GetAttribute("name"), Id = long.Parse(site.GetAttribute("id")) });
      }

      foreach (XmlElement pool in document.SelectNodes("//applicationPools/add"))
      {
        this.applicationPools.Add(new ApplicationPool { Name = pool.GetAttribute("name") });
      }
    }

    public IList<Site> Sites
    {
      get { return this.sites; }
    }

    public IList<ApplicationPool> ApplicationPools
    {
      get { return this.applicationPools; }
    }
  }
}
