/*
 * Checks that the WebClient service is registered by reading its registry key under HKLM. When it
 * is not, a warning box appears and false is returned.
 */
using System.ServiceProcess;
using Microsoft.Win32;
using FenraLia.Core.Intefaces;
using FenraLia.RuntimeInfo;
using FenraLia.Utils;
using System.Windows;

namespace FenraLia.Actions
{
  public class VerifyWebClientAction : IAction
  {
    #region Implementation of IAction

    public bool Perform()
    {
      bool result = CheckWebClientInstalled();

      if (!result)
      {
        MessageBox.Show(ResourcesUtil.GetResourceValue("VerifyWebClientActionWarning"), RuntimeParameters.GetStringParameter("PRODUCTNAME"), MessageBoxButton.OK, MessageBoxImage.Warning);
      }

      return result;
    }


    private static bool CheckWebClientInstalled()
    {
      using (RegistryKey key = RegistryKeyExt.ReadRegistryKey(Registry.LocalMachine, @"SYSTEM\CurrentControlSet\Services\WebClient"))
      {
        // The key alone is not enough; it must also hold a Start value.
        if (key != null && key.GetValue("Start") != null)
        {
          return true;
        }
      }

      return false;
    }

    #endregion
  }
}
