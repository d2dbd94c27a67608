/*
 * Finds installed instances on the local machine in two ways, and works out names and ids for new
 * ones. The static constructor fills two lists once. The first comes from products that share the
 * MSI's UpgradeCode and have an InstanceName under SC_REGISTRYROOT. The second comes from
 * REGISTRY_ROOT subkeys whose stored Version and Revision are older than the installer's.
 * HasInstances, IsInstanceInstalled, IsAllInstancesInstalled and FindNonExistingName read only the
 * first list. GetInstanceInfo and GetAvailableInstanceId read the registry or the MSI afresh on
 * each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Web.Administration;
using Microsoft.Win32;

using FenraLia.Core.Tools.MSIDatabase;

namespace FenraLia.Utils
{
  public class SitecoreInstances
  {
    #region Static members

    #region Fields

    /// <summary>
    ///   The existing instances.
    /// </summary>
    private static readonly IList<string> existentInstances;

    /// <summary>
    /// Comes from the REGISTRY_ROOT subkeys rather than the MSI, and keeps only instances that the
    /// installer's version and revision are newer than, so it is not every registered instance.
    /// </summary>
    private static readonly IList<string> existentInstancesFromRegistry;

    #endregion
    #region Properties

    /// <summary>
    /// An instance property over static state, so every SitecoreInstances object returns the same
    /// list.
    /// </summary>
    public IList<string> ExistentInstances
    {
      get
      {
        return existentInstances;
      }
    }

    public IList<string> InstalledInstancesFromRegistry
    {
      get
      {
        return existentInstancesFromRegistry;
      }
    }

    /// <summary>
    /// Recomputed on each read, so it checks the file system and the runtime parameters every time.
    /// </summary>
    public string DefaultInstanceName
    {
      get
      {
        return FindNonExistingName();
      }
    }

    public static bool HasInstances
    {
      get
      {
        return existentInstances.Count > 0;
      }
    }

    public static bool IsAllInstancesInstalled
    {
      get
      {
        int? instanceCount = FenraLia.RuntimeInfo.RuntimeParameters.GetIntParameter("InstancesCount");

        // The counts must match exactly. With InstancesCount unset the expected count is 2, and
        // having more instances than expected also yields false.
        return existentInstances.Count == (instanceCount ?? defaultInstanceCount);
      }
    }

    #endregion

    private static readonly int defaultInstanceCount;

    /// <summary>
    /// Runs once, before the class is first used, so both lists are snapshots from that moment and
    /// don't reflect instances installed or removed later.
    /// </summary>
    static SitecoreInstances()
    {
      defaultInstanceCount = 2;

      // The fallback keeps both lists non-null for the members that read them without a null
      // check.
      existentInstances = GetExistentInstances(RuntimeInfo.RuntimeParameters.MsiDatabaseName) ?? new List<string>();
      existentInstancesFromRegistry = GetExistentInstances() ?? new List<string>();
    }

    #endregion

    #region Static methods

    public static bool IsInstanceInstalled(string instanceName)
    {
      // Only the MSI-derived list is checked, and the comparison ignores case under invariant
      // rules.
      return existentInstances.Contains(instanceName, StringComparer.InvariantCultureIgnoreCase);
    }

    /// <summary>
    ///   Gets the existent instances.
    /// </summary>
    public static IList<string> GetExistentInstances(string databasePath)
    {
      IList<string> instances = new List<string>();
      string upgradeCode;

      // A null or empty path returns an empty list without touching the MSI.
      if (!string.IsNullOrEmpty(databasePath))
      {
        try
        {
          using(var database = new MSIDatabase(databasePath))
          {
            upgradeCode = database.GetProperty("UpgradeCode");

            var registryRoot = database.GetProperty("SC_REGISTRYROOT");
            // Without SC_REGISTRYROOT no product is examined, and the list stays empty.
            if(!string.IsNullOrEmpty(registryRoot))
            {
              // For each product that shares the upgrade code, opens
              // HKLM\<SC_REGISTRYROOT>\<ProductCode>.
              var relatedProducts =
                from p in ProductInstallation.GetRelatedProducts(upgradeCode)
                select new
                         {
                           registryKey = Registry.LocalMachine.ReadRegistryKey(registryRoot + "\\" + p.ProductCode),
                           product = p,
                         };
              // A product counts only if its key exists, Windows Installer reports it as
              // installed, and the key has an InstanceName value.
              var readyproducts =
                from p in relatedProducts
                where p.registryKey != null && p.product.IsInstalled && p.registryKey.GetValueNames().Contains("InstanceName")
                select new { InstanceName = p.registryKey.GetValue("InstanceName").ToString() };

              // The queries are lazy, so the installer and the registry are read here. An
              // exception partway through leaves the names added so far in the returned list.
              foreach(var product in readyproducts)
              {
                instances.Add(product.InstanceName);
              }
            }
          }
        }
        catch(Exception ex)
        {
          RuntimeInfo.RuntimeExceptions.RaiseException(new object(), ex);
        }
      }

      return instances;
    }

    /// <summary>
    ///   Gets the existent instances.
    /// </summary>
    public static IList<string> GetExistentInstances()
    {
      var instances = new List<string>();

      try
      {
        var registryRootPath = RuntimeInfo.RuntimeParameters.GetStringParameter(@"REGISTRY_ROOT");
        // REGISTRY_ROOT is a path under HKLM. A missing key, or one without subkeys, gives an
        // empty list.
        var registryRootKey = Registry.LocalMachine.ReadRegistryKey(registryRootPath);

        if(registryRootKey != null && registryRootKey.SubKeyCount > 0)
        {
          instances.AddRange(GetRegistryKeyInfo(registryRootKey, "InstanceName", "Version", "Revision"));
        }
      }
      catch(Exception ex)
      {
        RuntimeInfo.RuntimeExceptions.RaiseException(null, ex);
      }

      return instances;
    }

    /// <summary>
    /// The three string parameters are names of values read from each subkey, not the values
    /// themselves.
    /// </summary>
    private static List<string> GetRegistryKeyInfo(RegistryKey registryKey, string instanceName, string version, string revision)
    {
      var result = new List<string>();

      if (registryKey != null)
      {
        var tuples = from s in registryKey.GetSubKeyNames()
                     select new
                              {
                                Name = s, 
                                r = registryKey.OpenSubKey(s)
                              } into a
                              select new
                              {
                                // A subkey without the InstanceName value yields a null Value and
                                // is skipped in the loop below.
                                Value = a.r.GetValue(instanceName), 
                                a.r, 
                                Name = a.Name
                              } into a
                              select new
                              {
                                Value = a.Value, 
                                Version = a.r.GetValue(version), 
                                Revision = a.r.GetValue(revision)
                              };

        foreach (var tuple in tuples)
        {
          if (tuple.Value != null)
          {
            // The installer's own version and revision come from runtime parameters named by the
            // lowercased value names, here "version" and "revision".
            var installerVersion = RuntimeInfo.RuntimeParameters.GetStringParameter(version.ToLower());
            var installerRevision = RuntimeInfo.RuntimeParameters.GetStringParameter(revision.ToLower());

            // Versions are compared as strings, not as numbers. An instance is kept when the
            // installer's version is greater, or when the versions are equal and the installer's
            // revision is greater. A missing Version or Revision value compares as empty text.
            if (string.Compare(installerVersion, Convert.ToString(tuple.Version)) > 0 ||
                (string.Compare(installerVersion, Convert.ToString(tuple.Version)) == 0 &&
                 string.Compare(installerRevision, Convert.ToString(tuple.Revision)) > 0))
            {
              result.Add(tuple.Value.ToString());
            }
          }
        }
      }

      return result;
    }

    /// <summary>
    /// Finds the non existing name.
    /// </summary>
    public static string FindNonExistingName()
    {
      // Appends the first free number, starting at 1, to DEFAULTINSTANCENAME; e.g. with base "X"
      // and "X1" and "X2" installed, it returns "X3". The lookup ignores case, as
      // IsInstanceInstalled does. When the MSI database file doesn't exist, the base name is
      // returned unnumbered.
      string instanceName = RuntimeInfo.RuntimeParameters.GetStringParameter("DEFAULTINSTANCENAME");

      if(System.IO.File.Exists(RuntimeInfo.RuntimeParameters.MsiDatabaseName))
      {
        if(existentInstances == null || existentInstances.Count == 0)
        {
          return instanceName + "1";
        }

        int i = 1;
        string name = instanceName + i;

        while(existentInstances.Contains(name, StringComparer.InvariantCultureIgnoreCase))
        {
          i++;
          name = instanceName + i;
        }

        return name;
      }

      return instanceName;
    }

    #region Methods

    public static Dictionary<object, object> GetInstanceInfo(string selInstanceName)
    {
      var parameters = new Dictionary<object, object>();
      // Matches REGISTRY_ROOT subkeys whose InstanceName equals selInstanceName, ignoring case. An
      // empty root or name returns an empty dictionary.
      var rootKey = RuntimeInfo.RuntimeParameters.GetStringParameter(@"REGISTRY_ROOT");
      if(!string.IsNullOrEmpty(rootKey) && !string.IsNullOrEmpty(selInstanceName))
      {
        var rootRegistryKey = Registry.LocalMachine.ReadRegistryKey(rootKey);
        if(rootRegistryKey != null && rootRegistryKey.SubKeyCount > 0)
        {
          var products = from s in rootRegistryKey.GetSubKeyNames()
                         select new { Name = s, r = rootRegistryKey.OpenSubKey(s) } into a
                         where a.r.GetValueNames().Contains("InstanceName") &&
                               string.Compare(a.r.GetValue("InstanceName").ToString(), selInstanceName, true) == 0
                         select a;
          // Each missing value becomes an empty string, so all three entries are added for a
          // match.
          var readyProducts = from a in products select new { IISSiteName = a.r.GetValueNames().Contains("IISSiteName") ? a.r.GetValue("IISSiteName") : string.Empty, InstanceDirectory = a.r.GetValueNames().Contains("InstanceDirectory") ? a.r.GetValue("InstanceDirectory") : string.Empty, DBType = a.r.GetValueNames().Contains("DBType") ? a.r.GetValue("DBType") : string.Empty };

          foreach(var product in readyProducts)
          {
            // The keys are label texts ending in ": ", paired with the raw registry values.
            parameters.Add("Web site name: ", product.IISSiteName);
            parameters.Add("Installation directory: ", product.InstanceDirectory);
            parameters.Add("Database type: ", product.DBType);
          }
        }
      }

      return parameters;
    }

    public static string GetAvailableInstanceId(string databasePath)
    {
      // Returns, as text, the first instance number counting from 1 whose product is not
      // installed, or "-1" when every numbered product is installed or the count is 0.
      using(var database = new MSIDatabase(databasePath))
      {
        var instanceCount = Convert.ToInt32(database.GetProperty("SC_NUMBEROFINSTANCES"));
        var parameterTemplate = ":InstanceId{0}";
        var query = "SELECT `Data` FROM `_TransformView` WHERE `Table` = 'Property' AND `Row` = 'ProductCode'";
        for(int i = 1; i <= instanceCount; i++)
        {
          // Instance i's transform is the substorage ":InstanceId" followed by i, e.g.
          // ":InstanceId2" for i = 2. Viewing it makes the _TransformView query return the
          // ProductCode that transform sets.
          var subStorageName = string.Format(parameterTemplate, i);
          database.ViewTransform(subStorageName);
          var productCode = database.ExecuteScalar(query).ToString();
          ProductInstallation product = new ProductInstallation(productCode);
          if(!product.IsInstalled)
          {
            return i.ToString();
          }
        }
      }

      return "-1";
    }

    #endregion

    #endregion
   }
}
