/*
 * Verifies that the W3SVC web service is not stopped and that IIS is version 5 or later, showing a
 * separate warning for each failed check and returning true only when both pass.
 */
using System;
using System.ServiceProcess;
using System.Windows;

using FenraLia.Core.Intefaces;
using FenraLia.RuntimeInfo;
using FenraLia.Utils;

namespace FenraLia.Actions
{
  public class VerifyIISAction : IAction
  {
    #region IAction Members

    public bool Perform()
    {
      // Both checks run before any message is shown, so the user can see both warnings in a single
      // pass.
      bool isStarted = IsIisStarted();
      bool isVersionGood = CheckIisVersion();

      if (!isStarted)
      {
        MessageBox.Show(
          ResourcesUtil.GetResourceValue("IISNotStartedWarning"),
          RuntimeParameters.GetStringParameter("PRODUCTNAME"),
          MessageBoxButton.OK,
          MessageBoxImage.Hand);
      }

      if (!isVersionGood)
      {
        MessageBox.Show(
          ResourcesUtil.GetResourceValue("IISVersionWarning"),
          RuntimeParameters.GetStringParameter("PRODUCTNAME"),
          MessageBoxButton.OK,
          MessageBoxImage.Hand);
      }

      return isStarted && isVersionGood;
    }

    #endregion

    #region Methods

    private static bool CheckIisVersion()
    {
      return IisUtil.Version >= 5;
    }

    private static bool IsIisStarted()
    {
      try
      {
        using (var w3Svc = new ServiceController("W3SVC"))
        {
          // Any status other than Stopped counts, so a paused or starting service passes; an
          // exception, such as one for a missing service, is reported and yields false.
          return w3Svc.Status != ServiceControllerStatus.Stopped;
        }
      }
      catch (Exception ex)
      {
        RuntimeExceptions.RaiseException(null, ex);
      }

      return false;
    }

    #endregion
  }
}
