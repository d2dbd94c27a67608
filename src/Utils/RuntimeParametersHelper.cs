using System;
using System.Collections.Generic;
using System.IO;
using FenraLia.Constants;
using FenraLia.Extensions;
using FenraLia.RuntimeInfo;

namespace FenraLia.Utils
{
  /// <summary>
  /// The runtime parameters helper.
  /// </summary>
  public class RuntimeParametersHelper
  {
    #region Fields
    /// <summary>
    /// The has folders control info flag
    /// </summary>
    private static bool hasFoldersControlInfo;

    /// <summary>
    /// The has IIS control info flag
    /// </summary>
    private static bool hasIisControlInfo;
    #endregion

    #region Instance properties
    /// <summary>
    /// Gets the folders info.
    /// </summary>
    /// <returns>
    /// The <see cref="Dictionary"/>.
    /// </returns>
    public Dictionary<string, string> FoldersInfo
    {
      get
      {
        // Each read recomputes the dictionary and may clear HasFoldersControlInfo.
        return GetFoldersInfo();
      }
    }

    /// <summary>
    /// Gets the iis configuration info.
    /// </summary>
    /// <returns>
    /// The <see cref="Dictionary"/>.
    /// </returns>
    public Dictionary<string, string> IISAdvancedConfigurationInfo
    {
      get
      {
        // Each read recomputes the dictionary and may clear HasIisControlInfo.
        return GetIISConfigurationInfo();
      }
    }
    #endregion

    #region Public methods

    /// <summary>
    /// The get folders info.
    /// </summary>
    /// <returns>
    /// The <see cref="Dictionary"/>.
    /// </returns>
    public static Dictionary<string, string> GetFoldersInfo()
    {
      var installlocation = RuntimeParameters.GetStringParameter(PublicConstants.InstallLocation);
      var dataFolder = RuntimeParameters.GetStringParameter(PublicConstants.DataFolder);
      var databaseFolder = RuntimeParameters.GetStringParameter(PublicConstants.DatabaseFolder);
      var mdfFolder = RuntimeParameters.GetStringParameter(PublicConstants.MdfFilesFolder);
      var ldfFolder = RuntimeParameters.GetStringParameter(PublicConstants.LdfFilesFolder);
      var databaseType = RuntimeParameters.GetStringParameter(PublicConstants.DatabaseType);

      var result = new Dictionary<string, string>();
      // Modes are checked in this order: full, database-only, client-only. The first whose
      // parameter is "1" decides the result. If none matches, null is returned and the flag is
      // left unchanged.
      if (IsMode(PublicConstants.FullMode))
      {
        // Entries are added in display order: data, database, MDF, LDF. Empty ones are skipped by
        // AddKeyPair.
        AddKeyPair(result, GetDataFolder(installlocation, dataFolder));

        // The database folder is shown when the MDF folder sits directly inside it, and it is
        // always shown for Oracle. The type comparison ignores case.
        if (AreRelative(databaseFolder, mdfFolder) || string.Equals(databaseType, PublicConstants.Oracle, StringComparison.OrdinalIgnoreCase))
        {
          // display dtabase folder if there is relative path for mdf files 
          // or if is setup Oracle database and mdf files folder is empty
          AddKeyPair(result, GetDatabaseFolder(installlocation, databaseFolder));
        }
        AddKeyPair(result, GetMdfFolder(databaseFolder, mdfFolder));
        AddKeyPair(result, GetLdfFolder(databaseFolder, mdfFolder, ldfFolder));

        if (result.Count == 0)
        {
          // don't show advanced control if there is no info to show
          HasFoldersControlInfo = false;
        }

        return result;
      }

      // Database-only mode is used only when a database folder is given. Otherwise the check falls
      // through to client-only mode.
      if (IsMode(PublicConstants.DatabaseOnlyMode) && !string.IsNullOrEmpty(databaseFolder))
      {
        AddKeyPair(result, GetMdfFolder(databaseFolder, mdfFolder));
        AddKeyPair(result, GetLdfFolder(databaseFolder, mdfFolder, ldfFolder));

        if (result.Count == 0)
        {
          // don't show advanced control if there is no info to show
          HasFoldersControlInfo = false;
        }

        return result;
      }

      if (IsMode(PublicConstants.ClientOnlyMode))
      {
        AddKeyPair(result, GetDataFolder(installlocation, dataFolder));

        if (result.Count == 0)
        {
          // don't show advanced control if there is no info to show
          HasFoldersControlInfo = false;
        }

        return result;
      }

      return null;
    }

    /// <summary>
    /// The is mode.
    /// </summary>
    /// <param name="mode">
    /// The mode.
    /// </param>
    /// <returns>
    /// The <see cref="bool"/>.
    /// </returns>
    public static bool IsMode(string mode)
    {
      var modeValue = RuntimeParameters.GetStringParameter(mode);
      // Only the exact text "1" counts. Values such as "true" or " 1" do not.
      return modeValue != null && modeValue == "1";
    }

    /// <summary>
    /// The get iis configuration info.
    /// </summary>
    /// <returns>
    /// The <see cref="Dictionary"/>.
    /// </returns>
    public static Dictionary<string, string> GetIISConfigurationInfo()
    {
      var result = new Dictionary<string, string>();

      var appPoolName = RuntimeParameters.GetStringParameter(PublicConstants.IisAppPoolName);
      var websitePort = RuntimeParameters.GetStringParameter(PublicConstants.IisSitePort);
      var runtimeVersion = RuntimeParameters.GetStringParameter(PublicConstants.NetVersion);

      if (!string.IsNullOrEmpty(appPoolName))
      {
        // Keys are localized labels, so the three label texts must differ, or Add throws on a
        // duplicate key. Empty settings are left out.
        result.Add(ResourcesUtil.GetResourceValue("ApplicationPoolNameText"), appPoolName);
      }

      if (!string.IsNullOrEmpty(websitePort))
      {
        result.Add(ResourcesUtil.GetResourceValue("WebSitePortText"), websitePort);
      }

      if (!string.IsNullOrEmpty(runtimeVersion))
      {
        result.Add(ResourcesUtil.GetResourceValue("NetVersionText"), runtimeVersion);
      }

      if (result.Count == 0)
      {
        // don't show iis control if there is no info to show
        HasIisControlInfo = false;
      }

      return result;
    }

    /// <summary>
    /// The get absolute path.
    /// </summary>
    /// <param name="parent">
    /// The parent.
    /// </param>
    /// <param name="relative">
    /// The relative.
    /// </param>
    /// <returns>
    /// The <see cref="string"/>.
    /// </returns>
    private static string GetAbsolutePath(string parent, string relative)
    {
      // If either path is empty, the second path is returned unchanged.
      if (string.IsNullOrEmpty(parent) || string.IsNullOrEmpty(relative))
      {
        return relative;
      }

      // Only a direct child of parent is shortened, e.g. parent "C:\App" and "C:\App\Data" give
      // "/Data". Deeper paths are returned in full.
      var relativeParent = Directory.GetParent(relative).FullName;
      if (relativeParent.ToLower() == parent.ToLower())
      {
        return @"/" + relative.Replace(relativeParent, string.Empty).TrimStart(Path.DirectorySeparatorChar);
      }

      return relative;
    }

    /// <summary>
    /// The are relative.
    /// </summary>
    /// <param name="path1">
    /// The path 1.
    /// </param>
    /// <param name="path2">
    /// The path 2.
    /// </param>
    /// <returns>
    /// The <see cref="bool"/>.
    /// </returns>
    private static bool AreRelative(string path1, string path2)
    {
      if (string.IsNullOrEmpty(path1) || string.IsNullOrEmpty(path2))
      {
        return false;
      }

      // True only when path2 is a direct child of path1, ignoring case, e.g. "D:\Db" and
      // "D:\Db\Mdf". A trailing separator on path1 prevents a match.
      var relativeParent = Directory.GetParent(path2).FullName;

      return path1.ToLower() == relativeParent.ToLower();
    }

    /// <summary>
    /// The get mdf folder.
    /// </summary>
    /// <param name="databaseFolder">
    /// The database folder.
    /// </param>
    /// <param name="mdfFolder">
    /// The mdf folder.
    /// </param>
    /// <returns>
    /// The <see cref="KeyValuePair"/>.
    /// </returns>
    private static KeyValuePair<string, string> GetMdfFolder(string databaseFolder, string mdfFolder)
    {
      if (string.IsNullOrEmpty(mdfFolder))
      {
        // An empty pair is returned so that AddKeyPair leaves it out.
        return new KeyValuePair<string, string>(string.Empty, string.Empty);
      }

      return new KeyValuePair<string, string>(
        ResourcesUtil.GetResourceValue("AdvancedFolderWindowMDFText"), GetAbsolutePath(databaseFolder, mdfFolder));
    }

    /// <summary>
    /// The get ldf folder.
    /// </summary>
    /// <param name="databaseFolder">
    /// The database folder.
    /// </param>
    /// <param name="mdfFolder">
    /// The mdf folder.
    /// </param>
    /// <param name="ldfFolder">
    /// The ldf folder.
    /// </param>
    /// <returns>
    /// The <see cref="KeyValuePair"/>.
    /// </returns>
    private static KeyValuePair<string, string> GetLdfFolder(string databaseFolder, string mdfFolder, string ldfFolder)
    {
      if (string.IsNullOrEmpty(ldfFolder))
      {
        return new KeyValuePair<string, string>(string.Empty, string.Empty);
      }

      return new KeyValuePair<string, string>(
        ResourcesUtil.GetResourceValue("AdvancedFolderWindowLDFText"), 
        GetAbsolutePath(AreRelative(databaseFolder, mdfFolder) ? databaseFolder : null, ldfFolder));
    }

    /// <summary>
    /// The get data folder.
    /// </summary>
    /// <param name="installlocation">
    /// The installlocation.
    /// </param>
    /// <param name="dataFolder">
    /// The data folder.
    /// </param>
    /// <returns>
    /// The <see cref="KeyValuePair"/>.
    /// </returns>
    private static KeyValuePair<string, string> GetDataFolder(string installlocation, string dataFolder)
    {
      if (string.IsNullOrEmpty(dataFolder))
      {
        // An empty pair is returned so that AddKeyPair leaves it out.
        return new KeyValuePair<string, string>(string.Empty, string.Empty);
      }

      return new KeyValuePair<string,string>(
        ResourcesUtil.GetResourceValue("AdvancedFolderWindowDataText"), GetAbsolutePath(installlocation, dataFolder));
    }

    /// <summary>
    /// The get database folder.
    /// </summary>
    /// <param name="installlocation">
    /// The installlocation.
    /// </param>
    /// <param name="databaseFolder">
    /// The database folder.
    /// </param>
    /// <returns>
    /// The <see cref="KeyValuePair"/>.
    /// </returns>
    private static KeyValuePair<string, string> GetDatabaseFolder(string installlocation, string databaseFolder)
    {
      if (string.IsNullOrEmpty(databaseFolder))
      {
        // An empty pair is returned so that AddKeyPair leaves it out.
        return new KeyValuePair<string, string>(string.Empty, string.Empty);
      }

      return new KeyValuePair<string, string>(ResourcesUtil.GetResourceValue("AdvancedFolderWindowDatabaseText"), GetAbsolutePath(installlocation, databaseFolder));
    }

    /// <summary>
    /// The add key pair.
    /// </summary>
    /// <param name="dict">
    /// The dict.
    /// </param>
    /// <param name="pair">
    /// The pair.
    /// </param>
    private static void AddKeyPair(Dictionary<string, string> dict, KeyValuePair<string, string> pair)
    {
      // Pairs with an empty or null label (such as a missing resource) or an empty value are
      // dropped. A repeated label keeps its first entry.
      if (dict == null || string.IsNullOrEmpty(pair.Key) || string.IsNullOrEmpty(pair.Value) || dict.ContainsKey(pair.Key))
      {
        // always don't do anything with incorrect parameters
        return;
      }

      dict.Add(pair.Key, pair.Value);
    }
    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets a value indicating whether has folders control info.
    /// </summary>
    public static bool HasFoldersControlInfo
    {
      get
      {
        // Static state, shared by all instances and by the static methods.
        return hasFoldersControlInfo;
      }

      set
      {
        hasFoldersControlInfo = value;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether has iis control info.
    /// </summary>
    public static bool HasIisControlInfo
    {
      get
      {
        return hasIisControlInfo;
      }

      set
      {
        hasIisControlInfo = value;
      }
    }

    #endregion
  }
}
