/*
 * Stops installation on Windows versions that the check rejects, showing a message with the
 * product name, and returns the result of the check.
 */
using System;
using System.Windows;

using FenraLia.Core.Intefaces;
using FenraLia.RuntimeInfo;
using FenraLia.Utils;

namespace FenraLia.Actions
{
  public class OSCompatibilityAction : IAction
  {
    #region IAction Members

    public bool Perform()
    {
      bool result = CheckOSVersion();

      if (!result)
      {
        MessageBox.Show(
          string.Format(ResourcesUtil.GetResourceValue("OSCompatibilityActionWarningText"), RuntimeParameters.GetStringParameter("PRODUCTNAME")),
          RuntimeParameters.GetStringParameter("PRODUCTNAME"),
          MessageBoxButton.OK,
          MessageBoxImage.Hand);
      }

      return result;
    }

    #endregion

    #region Methods

    private bool CheckOSVersion()
    {
      // Major and minor versions are packed as major times 100 plus minor, so 6.1 becomes 601 and
      // 6.0 becomes 600.
      int majorMinorVersion = Environment.OSVersion.Version.Major * 100 + Environment.OSVersion.Version.Minor;
      int majorRev = Environment.OSVersion.Version.MajorRevision;

      if (majorMinorVersion < 600) // VISTA
      {
        return false;
      }

      if (majorMinorVersion == 600 && majorRev < 2)
      {
        return false;
      }

      // For versions 6.0 and 6.1, personal editions other than Home Premium are rejected; later
      // versions skip this edition test.
      if (majorMinorVersion <= 601)
      {
        if (OSUtil.IsPersonalSuite() && !OSUtil.IsHomePremium())
        {
          return false;
        }
      }

      return true;
    }

    #endregion
  }
}
