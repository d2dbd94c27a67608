/*
 * Asks the user to confirm removal of the instance named by the ChangeInstance parameter,
 * returning true only on a Yes answer.
 */
using System.Windows;

using FenraLia.Constants;
using FenraLia.Core.Intefaces;
using FenraLia.RuntimeInfo;
using FenraLia.Utils;

namespace FenraLia.Actions
{
  public class DeleteWarningAction : IAction
  {
    #region IAction Members

    public bool Perform()
    {
      string instance = RuntimeParameters.GetStringParameter(PublicConstants.ChangeInstance);
      if (!string.IsNullOrEmpty(instance))
      {
        return MessageBox.Show(
          string.Format(ResourcesUtil.GetResourceValue("RemoveInstanceMessage"),
          instance),
          RuntimeParameters.GetStringParameter("PRODUCTNAME"),
          MessageBoxButton.YesNo,
          MessageBoxImage.Exclamation) == MessageBoxResult.Yes;
      }

      // With no instance selected, nothing is asked and the removal is declined.
      return false;
    }

    #endregion
  }
}
