/*
 * Checks whether ASP.NET 4 is registered by looking for a registry subkey whose name matches a
 * pattern, and warns the user when it is not; Perform returns the check's result, so a false value
 * can stop the caller.
 */
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;

using Microsoft.Win32;

using FenraLia.Constants;
using FenraLia.Core.Intefaces;
using FenraLia.RuntimeInfo;
using FenraLia.Utils;

namespace FenraLia.Actions
{
  public class AspNetRegisteredInIISAction : IAction
  {
    #region IAction Members

    public bool Perform()
    {
      var result = this.CheckAspRegistered();
      if (!result)
      {
        MessageBox.Show(
          ResourcesUtil.GetResourceValue("AspNetRegisteredInIISActionWarning"),
          RuntimeParameters.GetStringParameter("PRODUCTNAME"),
          MessageBoxButton.OK,
          MessageBoxImage.Exclamation);
      }

      return result;
    }

    private bool CheckAspRegistered()
    {
      using (var key = RegistryKeyExt.ReadRegistryKey(Registry.LocalMachine, PublicConstants.AspNetRegistryPath))
      {
        // A missing key or a key without subkeys falls through to false, and the using block skips
        // disposal when the key is null.
        if (key != null && key.SubKeyCount > 0)
        {
          return key.GetSubKeyNames().Any(value => Regex.IsMatch(value, PublicConstants.AspNet4RegularExpression));
        }
      }

      return false;
    }

    #endregion
  }
}
