using System;
using System.IO;
using FenraLia.RuntimeInfo;

namespace FenraLia.Core.TraceListener
{
  /// <summary>
  /// Writes every RuntimeExceptions message and exception as a line to RuntimeParameters.LogFile.
  /// Nothing is written while no log file is set.
  /// </summary>
  public static class LogFileListener
  {
    public static void Attach()
    {
      // Detached first, so attaching twice still writes each line once.
      RuntimeExceptions.WriteMessage -= OnMessage;
      RuntimeExceptions.WriteException -= OnException;
      RuntimeExceptions.WriteMessage += OnMessage;
      RuntimeExceptions.WriteException += OnException;
    }

    private static void OnMessage(object sender, MessageEventArgs e)
    {
      WriteLine(e.Message);
    }

    private static void OnException(object sender, ExceptionEventArgs e)
    {
      WriteLine(e.ErrorException.ToString());
    }

    private static void WriteLine(string text)
    {
      if (!string.IsNullOrEmpty(RuntimeParameters.LogFile))
      {
        File.AppendAllText(RuntimeParameters.LogFile, text + Environment.NewLine);
      }
    }
  }
}
