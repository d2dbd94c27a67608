/*
 * On IIS versions below 6 with Windows authentication requested, resolves the account ASP.NET runs
 * under from the processModel userName in machine.config and stores it as the SQL account
 * parameter. It refuses with a message when the named SQL server is not a locally installed
 * instance or when no account name can be found. In every other case it returns true without
 * changes.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Windows;

using FenraLia.Constants;
using FenraLia.Core.Intefaces;
using FenraLia.RuntimeInfo;
using FenraLia.Utils;

namespace FenraLia.Actions
{
  public class GetDomainUserFromMachineConfigAction : IAction
  {
    #region IAction Members

    public bool Perform()
    {
      string winAuth = RuntimeParameters.GetStringParameter("SC_WIN_AUTH");
      int winAuthValue;

      // Any non-empty value that is not a number also counts as on, so "true" passes while "0"
      // skips the whole check.
      if (winAuth != null && winAuth != string.Empty && (!int.TryParse(winAuth, out winAuthValue) || winAuthValue == 1))
      {
        if (IisUtil.Version < 6)
        {
          string server = RuntimeParameters.GetStringParameter("SC_SQL_SERVER");
          // An empty server name skips the locality test.
          if (!string.IsNullOrEmpty(server) && !IsSQLServerLocal(server))
          {
            MessageBox.Show(
              ResourcesUtil.GetResourceValue("DomainUserRegistrationErrorMessage"),
              RuntimeParameters.GetStringParameter("PRODUCTNAME"),
              MessageBoxButton.OK,
              MessageBoxImage.Hand);
            return false;
          }

          string accountName = this.GetAccountName();
          if (string.IsNullOrEmpty(accountName))
          {
            MessageBox.Show(
              ResourcesUtil.GetResourceValue("GetDomainUserErrorMessage"),
              RuntimeParameters.GetStringParameter("PRODUCTNAME"),
              MessageBoxButton.OK,
              MessageBoxImage.Hand);
            return false;
          }

          RuntimeParameters.SetParameter("SC_SITECORE_SQLACCOUNT", accountName);
        }
      }

      return true;
    }

    #endregion

    private string GetAccountName()
    {
      var machineSettings = ConfigurationManager.OpenMachineConfiguration();
      var webSectionGroup = machineSettings.SectionGroups["system.web"];
      if (webSectionGroup != null)
      {
        var processModelSection = webSectionGroup.Sections["processModel"];
        var element = processModelSection.ElementInformation.Properties["userName"];
        if (element == null)
        {
          return string.Empty;
        }

        // The special values machine and system, matched without regard to case, map to the local
        // ASPNET and LocalSystem accounts; any other value is returned as the account name.
        if (string.Compare(element.Value.ToString(), "machine", true) == 0)
        {
          return Environment.MachineName + "\\ASPNET";
        }

        if (string.Compare(element.Value.ToString(), "system", true) == 0)
        {
          return Environment.MachineName + "\\LocalSystem";
        }

        return element.Value.ToString();
      }

      return string.Empty;
    }

    private bool IsSQLServerLocal(string server)
    {
      return SQLUtil.GetInstalledInstances().Contains(server);
    }
  }
}
