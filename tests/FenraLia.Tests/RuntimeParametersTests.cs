/*
 * Checks the shared static parameter store: case-insensitive keys, removal by an empty or null
 * value, and values that aren't strings. It also covers the LogFile and HistoryFile setters, which
 * act on the file system, and the description table, which holds only described parameters that
 * have values.
 */
using System;
using System.IO;
using FenraLia.RuntimeInfo;
using Xunit;

namespace FenraLia.Tests
{
  public class RuntimeParametersTests : TestBase
  {
    [Fact]
    public void KeysIgnoreCaseAndAnEmptyValueRemovesTheKey()
    {
      RuntimeParameters.SetParameter("Sc_Key", "one");
      RuntimeParameters.SetParameter("SC_KEY", "two");
      Assert.Equal("two", RuntimeParameters.GetStringParameter("sc_key"));
      // Both spellings hit one entry, so the second set overwrites the first instead of adding a
      // key.
      Assert.Single(RuntimeParameters.ParametersTable);

      RuntimeParameters.SetParameter("sc_key", string.Empty);
      Assert.Null(RuntimeParameters.GetParameter("SC_KEY"));

      RuntimeParameters.SetParameter("SC_KEY", "three");
      RuntimeParameters.SetParameter("SC_KEY", null);
      // A null value removes the key just as an empty string does.
      Assert.Empty(RuntimeParameters.ParametersTable);

      // A value that isn't a string is kept as it is.
      RuntimeParameters.SetParameter("SC_COUNT", 3);
      Assert.Equal(3, RuntimeParameters.GetIntParameter("SC_COUNT"));
    }

    [Fact]
    public void LogFileExpandsItsVariableAndStartsEmpty()
    {
      Environment.SetEnvironmentVariable("FENRALIA_TEST_LOGS", this.Folder);
      string log = Path.Combine(this.Folder, "setup.log");
      File.WriteAllText(log, "an earlier run");

      // The setter expands the environment variable and truncates the old file, which is why "an
      // earlier run" is gone.
      RuntimeParameters.LogFile = "%FENRALIA_TEST_LOGS%/setup.log";

      // Separators stay as written, so the expected path keeps the forward slash.
      Assert.Equal(this.Folder + "/setup.log", RuntimeParameters.LogFile);
      Assert.Equal(string.Empty, File.ReadAllText(log));
      // Resetting the log keeps later tests from writing into this folder, which Dispose deletes.
      RuntimeParameters.LogFile = string.Empty;
    }

    [Fact]
    public void HistoryFileIsCreatedOnlyWhenMissing()
    {
      // The "new" subfolder doesn't exist yet, so the setter must create it along with the file.
      string history = Path.Combine(this.Folder, "new", "history.xml");
      RuntimeParameters.HistoryFile = history;
      Assert.Contains("<DataHistory", File.ReadAllText(history));

      File.WriteAllText(history, "<DataHistory><Data Key=\"K\"><Value>v</Value></Data></DataHistory>");
      // Setting the same path again must keep the existing content rather than rewrite the file.
      RuntimeParameters.HistoryFile = history;
      Assert.Contains("<Value>v</Value>", File.ReadAllText(history));
    }

    [Fact]
    public void DescriptionTableHoldsDescribedValuesOnly()
    {
      RuntimeParameters.AddParameter(new RuntimeParameter("SC_INSTANCENAME", "Shop", "SC_INSTANCENAME_DescriptionText", true));
      RuntimeParameters.AddParameter(new RuntimeParameter("SC_DB_FOLDER", null, "SC_DB_FOLDER_DescriptionText", true));
      RuntimeParameters.AddParameter(new RuntimeParameter("SC_SQL_SERVER_PASSWORD", "secret"));

      var table = RuntimeParameters.DescriptionTable;

      // Only SC_INSTANCENAME counts: SC_DB_FOLDER has a description but a null value, and the
      // password has no description.
      Assert.Single(table);
      Assert.Equal("Shop", table["SC_INSTANCENAME_DescriptionText"]);
    }
  }
}
