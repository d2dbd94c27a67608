/*
 * Runs msiexec.exe with the given argument string and blocks the calling thread until that process
 * exits, checking its state every 100 ms. Null or empty arguments start nothing. On a failure the
 * exception is reported through RuntimeExceptions and a still-running process is killed. The
 * Process object is disposed whenever one was created.
 */
using FenraLia.RuntimeInfo;
using System;
using System.Diagnostics;
using System.Threading;

namespace FenraLia.Core.Tools.MsiexecCommandLine
{
  public class MsiexecRunUtil
  {
    #region Public methods

    public static void RunCommand(string arguments)
    {
      if (string.IsNullOrEmpty(arguments))
      {
        return;
      }

      var processStartInfo = new ProcessStartInfo
      {
        FileName = "msiexec.exe",
        Arguments = arguments,
        UseShellExecute = false
      };

      var process = new Process
      {
        StartInfo = processStartInfo
      };

      try
      {
        process.Start();
        while (!process.HasExited)
        {
          Thread.Sleep(100);
        }
      }
      catch (Exception ex)
      {
        RuntimeExceptions.RaiseException(new object(), ex);
        if (!process.HasExited)
        {
          process.Kill();
        }
      }
      finally
      {
        process.Dispose();
      }
    }

    #endregion
  }
}
