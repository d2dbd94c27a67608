/*
 * Checks that log messages and caught exceptions reach the file named by
 * RuntimeParameters.LogFile, in order and without repeats.
 */
using System.IO;
using FenraLia.Actions;
using FenraLia.Core.Parcers;
using FenraLia.Core.TraceListener;
using FenraLia.RuntimeInfo;
using Xunit;

namespace FenraLia.Tests
{
  public class LogFileListenerTests : TestBase
  {
    [Fact]
    public void MessagesAndExceptionsAreAppendedToTheLogFile()
    {
      string log = Path.Combine(this.Folder, "setup.log");
      LogFileListener.Attach();
      // Attaching twice must still give one line per message, which the final Single assertion
      // checks.
      LogFileListener.Attach();
      RuntimeParameters.LogFile = log;

      // TestBase cleared the parameters, so no database type is set and this call logs "Undefined
      // database type".
      new DatabaseParametersAction().Perform();
      Parser.GetLong("not a number", 0L);

      string[] lines = File.ReadAllLines(log);
      Assert.Equal("Undefined database type", lines[0]);
      Assert.Contains("System.FormatException", lines[1]);
      Assert.Single(lines, line => line == "Undefined database type");
    }

    public override void Dispose()
    {
      RuntimeParameters.LogFile = string.Empty;
      base.Dispose();
    }
  }
}
