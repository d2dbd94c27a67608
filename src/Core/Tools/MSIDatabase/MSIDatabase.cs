/*
 * Opens a Windows Installer package read-only and reads single values from its Property table with
 * a parameterized query. Any failure is reported through RuntimeExceptions, and an empty string is
 * returned instead.
 */
using Microsoft.Deployment.WindowsInstaller;
using FenraLia.RuntimeInfo;
using System;

namespace FenraLia.Core.Tools.MSIDatabase
{
  public class MSIDatabase : Database
  {
    public MSIDatabase(string fileName): base(fileName, DatabaseOpenMode.ReadOnly)
    {
    }

    public string GetProperty(string propertyName)
    {
      try
      {
        return ExecuteScalar("SELECT `Value` FROM `Property` where `Property`=?", propertyName).ToString();
      }
      catch (Exception exception)
      {
        RuntimeExceptions.RaiseException(this, exception);
      }

      return string.Empty;
    }

  }
}
