using FenraLia.Extensions;
using FenraLia.Localization.Resources;
using FenraLia.RuntimeInfo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading;

namespace FenraLia.Utils
{
  /// <summary>
  /// The resources util.
  /// </summary>
  public class ResourcesUtil
  {
    #region Fields
    /// <summary>
    /// Resources dictionary
    /// </summary>
    private static Dictionary<string, string> _resources = null;

    /// <summary>
    /// Global Resources dictionary
    /// </summary>
    private static Dictionary<string, string> _globalResources = null;
    #endregion

    #region Public methods
    /// <summary>
    /// Gets the resource value.
    /// </summary>
    /// <param name="key">The key.</param>
    /// <returns></returns>
    public static string GetResourceValue(string key)
    {
      // Lookup order is this library's resources first, then the entry assembly's. A key found in
      // neither gives null.
      if (ResourcesDictionary.IsNotNullOrEmpty() && ResourcesDictionary.ContainsKey(key))
      {
        return ResourcesDictionary[key];
      }
      if (GlobalResourcesDictionary.IsNotNullOrEmpty() && GlobalResourcesDictionary.ContainsKey(key))
      {
        return GlobalResourcesDictionary[key];
      }
      return null;
    }

    /// <summary>
    /// Finds the resources.
    /// </summary>
    /// <param name="predicate">The predicate.</param>
    /// <returns></returns>
    public static Dictionary<string, string> FindResources(Predicate<string> predicate)
    {
      try
      {
        if (ResourcesDictionary.IsNotNullOrEmpty())
        {
          // Global resources are searched only when the own dictionary has entries but none match.
          // If the own dictionary is null or empty, null is returned without searching global
          // resources.
          var searchedResources = ResourcesDictionary.FindAllKeys(predicate);
          return searchedResources.IsNotNullOrEmpty() ? searchedResources : GlobalResourcesDictionary.FindAllKeys(predicate);
        }
      }
      catch (Exception ex)
      {
        RuntimeExceptions.RaiseException(null, ex);
      }

      return null;
    }
    #endregion

    #region Private methods
    private static ResourceSet GetResourceSet(Assembly executingAssembly)
    {
      if (executingAssembly == null)
      {
        return null;
      }

      try
      {
        string executingAssemblyResourceName = null;
        var resourceNames = executingAssembly.GetManifestResourceNames();
        if (resourceNames.IsNotNullOrEmpty())
        {
          // WPF compiled XAML lives in ".g.resources", so that file is skipped. The first other
          // ".resources" file is used.
          executingAssemblyResourceName =
            resourceNames.ToList()
                         .Find(x => x.EndsWith(".resources") && !x.EndsWith(".g.resources"));
        }

        if (!string.IsNullOrEmpty(executingAssemblyResourceName))
        {
          // The base name is the manifest name without its suffix, e.g.
          // "App.Properties.Resources.resources" becomes "App.Properties.Resources".
          var manager = new ResourceManager(
            executingAssemblyResourceName.Remove(executingAssemblyResourceName.Length - ".resources".Length),
            executingAssembly);
          // tryParents is true, so a missing culture falls back to its parent or the neutral
          // culture.
          return manager.GetResourceSet(Thread.CurrentThread.CurrentUICulture, true, true);
        }
      }
      catch (Exception ex)
      {
        RuntimeExceptions.RaiseException(null, ex);
      }

      return null;
    }

    #endregion

    #region Properties
    /// <summary>
    /// Gets the resources dictionary.
    /// </summary>
    /// <value>
    /// The resources dictionary.
    /// </value>
    public static Dictionary<string, string> ResourcesDictionary
    {
      get
      {
        // The dictionary is cached once it loads, so a later change of UI culture is not picked
        // up. If both lookups give null it stays null, and loading is retried on every access.
        if (_resources == null)
        {
          //get resource for current installation ui culture
          var resourceSet = Resources.ResourceManager.GetResourceSet(Thread.CurrentThread.CurrentUICulture, true, false);
          // The first attempt does not try parent cultures, so it finds only the exact culture.
          // IsFallbackCulture is set to true whenever the second attempt runs, even if that
          // attempt also returns null.
          IsFallbackCulture = false;

          if (resourceSet == null)
          {
            //try fallback readding
            resourceSet = Resources.ResourceManager.GetResourceSet(Thread.CurrentThread.CurrentUICulture, true, true);
            IsFallbackCulture = true;
          }

          // try set resourceDictionary
          if (resourceSet != null)
          {
            // if resource set is null that we can't localize our localizable controls
            _resources = resourceSet.ToDictionary();
          }
        }

        return _resources;
      }
    }

    /// <summary>
    /// Determines if fallback resources are used
    /// </summary>
    public static bool IsFallbackCulture
    {
      get; private set;
    }

    /// <summary>
    /// Gets the global resources dictionary.
    /// </summary>
    /// <value>
    /// The global resources dictionary.
    /// </value>
    public static Dictionary<string, string> GlobalResourcesDictionary
    {
      get
      {
        if (_globalResources == null)
        {
          // GetEntryAssembly returns null when the process was started by unmanaged code. In that
          // case there are no global resources.
          var resourceSet = GetResourceSet(Assembly.GetEntryAssembly());
          if (resourceSet != null)
          {
            _globalResources = resourceSet.ToDictionary();
          }
        }

        return _globalResources;
      }
    }
    #endregion
  }
}
