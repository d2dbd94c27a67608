using Microsoft.Win32;

namespace FenraLia.Utils
{
  /// <summary>
  /// The registry key ext.
  /// </summary>
  public static class RegistryKeyExt
  {
    /// <summary>
    /// The read registry key.
    /// </summary>
    /// <param name="rootKey">
    /// The root key.
    /// </param>
    /// <param name="key">
    /// The key.
    /// </param>
    /// <returns>
    /// The <see cref="RegistryKey"/>.
    /// </returns>
    public static RegistryKey ReadRegistryKey(this RegistryKey rootKey, string key)
    {
      // A full path such as "HKEY_LOCAL_MACHINE\SOFTWARE\X" is made relative to rootKey, because
      // OpenSubKey expects a path below the root.
      if (key.StartsWith(rootKey.Name))
      {
        key = key.Replace(rootKey.Name + @"\", string.Empty);
      }

      var result = rootKey.OpenSubKey(key, RegistryKeyPermissionCheck.ReadSubTree);

      if (result == null)
      {
        var inputKey = @"SOFTWARE\";
        // The prefix check ignores case. The replaced text is taken from key itself, so
        // "software\X" becomes "SOFTWARE\Wow6432Node\X".
        if (key.StartsWith(inputKey, true, null))
        {
          var softwareString = key.Substring(0, inputKey.Length);
          key = key.Replace(softwareString, @"SOFTWARE\Wow6432Node\");
        }

        var wowKey = rootKey.OpenSubKey(key, RegistryKeyPermissionCheck.ReadSubTree);
        if (wowKey != null)
        {
          return wowKey;
        }
      }

      // Null when the key exists in neither the native view nor the 32-bit view.
      return result;
    }
  }
}
