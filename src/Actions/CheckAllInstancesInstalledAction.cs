/*
 * Stops the creation of another product instance when the instance limit is reached, showing a
 * message with the product name and the instance count and returning false; otherwise it returns
 * true.
 */
using System.Windows;

using FenraLia.Constants;
using FenraLia.Core.Intefaces;
using FenraLia.RuntimeInfo;
using FenraLia.Utils;

namespace FenraLia.Actions
{
  public class CheckAllInstancesInstalledAction : IAction
  {
    #region IAction Members

    public bool Perform()
    {
      var productNameString = RuntimeParameters.GetStringParameter(PublicConstants.ProductName);
      bool? isNewInstance = RuntimeParameters.GetBoolParameter(PublicConstants.IsNewInstance);

      // All four conditions must hold to block; an unset IsNewInstance or a missing product name
      // lets the action pass even when every instance is installed.
      if ((productNameString != null) && isNewInstance.HasValue && SitecoreInstances.IsAllInstancesInstalled && isNewInstance.Value)
      {
        MessageBox.Show(
          string.Format(
            ResourcesUtil.GetResourceValue("InstallationLimitOfProductMessage"),
            productNameString,
            RuntimeParameters.GetStringParameter(PublicConstants.InstancesCount)),
          RuntimeParameters.GetStringParameter("PRODUCTNAME"),
          MessageBoxButton.OK,
          MessageBoxImage.Hand);
        return false;
      }

      return true;
    }

    #endregion
  }
}
