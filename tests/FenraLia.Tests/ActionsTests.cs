/*
 * Exercises the installer actions that rewrite the shared RuntimeParameters table: each test seeds
 * keys through Set, runs one action's Perform, and reads the results back through Get. The
 * assertions check both the boolean Perform returns and which keys end up set, rewritten or
 * removed, with a removed key reading back as null. The parameters are static shared state, so
 * tests that run several scenarios clear ParametersTable between them to keep keys from one
 * scenario out of the next.
 */
using System.IO;
using FenraLia.Actions;
using FenraLia.Constants;
using FenraLia.RuntimeInfo;
using Xunit;

namespace FenraLia.Tests
{
  public class ActionsTests : TestBase
  {
    /// <summary>
    /// Takes alternating keys and values, so Set("a", "1", "b", "2") stores a=1 and b=2. An odd
    /// count makes the last step read past the array end and throw IndexOutOfRangeException.
    /// </summary>
    private static void Set(params string[] keysAndValues)
    {
      for (int i = 0; i < keysAndValues.Length; i += 2)
      {
        RuntimeParameters.SetParameter(keysAndValues[i], keysAndValues[i + 1]);
      }
    }

    /// <summary>
    /// A key that an action removed reads back as null, which the Assert.Null checks rely on.
    /// </summary>
    private static string Get(string key)
    {
      return RuntimeParameters.GetStringParameter(key);
    }

    [Fact]
    public void InstallationModeSetsTheSkipFlagsOfTheChosenMode()
    {
      // Database-only mode with SkipInstallSqlData seeded as "1": the action sets SkipConfigureIis
      // and clears the seeded SkipInstallSqlData, so the flags follow the chosen mode rather than
      // whatever was stored before.
      Set(PublicConstants.DatabaseOnlyMode, "1", PublicConstants.ClientOnlyMode, "0", PublicConstants.SkipInstallSqlData, "1");
      Assert.True(new InstallationModeAction().Perform());
      Assert.Equal("1", Get(PublicConstants.SkipConfigureIis));
      Assert.Null(Get(PublicConstants.SkipInstallSqlData));

      // The table is not cleared here, so switching to client-only mode must also remove the
      // SkipConfigureIis left by the first run while setting both SQL data skip flags.
      Set(PublicConstants.DatabaseOnlyMode, "0", PublicConstants.ClientOnlyMode, "1");
      new InstallationModeAction().Perform();
      Assert.Null(Get(PublicConstants.SkipConfigureIis));
      Assert.Equal("1", Get(PublicConstants.SkipInstallSqlData));
      Assert.Equal("1", Get(PublicConstants.SkipUninstallSqlData));
    }

    [Fact]
    public void RemoveDatabaseParametersClearsBothVendors()
    {
      // Both SQL Server and Oracle keys are seeded, but only SqlServer is expected to survive:
      // user, prefix, client and system password are all removed while the server name stays.
      Set(PublicConstants.SqlServerUser, "sa", PublicConstants.SqlDbPrefix, "shop", PublicConstants.OracleClient, "Client64",
          PublicConstants.OracleSystemPassword, "secret", PublicConstants.SqlServer, "(local)");

      Assert.True(new RemoveDatabaseParametersAction().Perform());

      Assert.Null(Get(PublicConstants.SqlServerUser));
      Assert.Null(Get(PublicConstants.SqlDbPrefix));
      Assert.Null(Get(PublicConstants.OracleClient));
      Assert.Null(Get(PublicConstants.OracleSystemPassword));
      Assert.Equal("(local)", Get(PublicConstants.SqlServer));
    }

    [Fact]
    public void DestinationFoldersDefaultUnderTheInstallFolderInFullMode()
    {
      // Only the mode, database type and install folder are given, so every folder is derived from
      // InstallLocation: "/site" gives "/site/Data", "/site/Databases", and MDF and LDF under
      // Databases. Path.Combine keeps the expected values correct on either path separator.
      Set(PublicConstants.FullMode, "1", PublicConstants.DatabaseType, "mssql", PublicConstants.InstallLocation, "/site");

      Assert.True(new DestinationFoldersAction().Perform());

      Assert.Equal(Path.Combine("/site", "Data"), Get(PublicConstants.DataFolder));
      Assert.Equal(Path.Combine("/site", "Databases"), Get(PublicConstants.DatabaseFolder));
      Assert.Equal(Path.Combine("/site", "Databases", "MDF"), Get(PublicConstants.MdfFilesFolder));
      Assert.Equal(Path.Combine("/site", "Databases", "LDF"), Get(PublicConstants.LdfFilesFolder));
    }

    [Fact]
    public void DestinationFoldersMoveTheDatabaseFolderWhenItsFilesLieElsewhere()
    {
      // DatabaseFolder "/db" contains neither "/disk1/MDF" nor "/disk2/LDF", so the action
      // replaces it with the MDF folder.
      Set(PublicConstants.FullMode, "1", PublicConstants.DatabaseType, "mssql", PublicConstants.InstallLocation, "/site",
          PublicConstants.DatabaseFolder, "/db", PublicConstants.MdfFilesFolder, "/disk1/MDF", PublicConstants.LdfFilesFolder, "/disk2/LDF");

      Assert.True(new DestinationFoldersAction().Perform());

      Assert.Equal("/disk1/MDF", Get(PublicConstants.DatabaseFolder));
    }

    [Fact]
    public void DestinationFoldersOfTheOtherModes()
    {
      // In database-only mode the given database folder "/db" becomes the install location, the
      // seeded data folder is removed, and the MDF folder defaults to "/db/MDF".
      Set(PublicConstants.DatabaseOnlyMode, "1", PublicConstants.DatabaseType, "mssql", PublicConstants.InstallLocation, "/site",
          PublicConstants.DatabaseFolder, "/db", PublicConstants.DataFolder, "/site/Data");
      Assert.True(new DestinationFoldersAction().Perform());
      Assert.Equal("/db", Get(PublicConstants.InstallLocation));
      Assert.Null(Get(PublicConstants.DataFolder));
      Assert.Equal(Path.Combine("/db", "MDF"), Get(PublicConstants.MdfFilesFolder));

      // Without a database folder, the install folder stays and the database folder lies under it.
      RuntimeParameters.ParametersTable.Clear();
      Set(PublicConstants.DatabaseOnlyMode, "1", PublicConstants.DatabaseType, "mssql", PublicConstants.InstallLocation, "/site");
      Assert.True(new DestinationFoldersAction().Perform());
      Assert.Equal("/site", Get(PublicConstants.InstallLocation));
      Assert.Equal(Path.Combine("/site", "Databases"), Get(PublicConstants.DatabaseFolder));

      RuntimeParameters.ParametersTable.Clear();
      // In client-only mode the data folder is derived from the install folder, and the database
      // and MDF keys are removed even though they were seeded.
      Set(PublicConstants.ClientOnlyMode, "1", PublicConstants.DatabaseType, "mssql", PublicConstants.InstallLocation, "/site",
          PublicConstants.DatabaseFolder, "/db", PublicConstants.MdfFilesFolder, "/db/MDF");
      Assert.True(new DestinationFoldersAction().Perform());
      Assert.Equal(Path.Combine("/site", "Data"), Get(PublicConstants.DataFolder));
      Assert.Null(Get(PublicConstants.DatabaseFolder));
      Assert.Null(Get(PublicConstants.MdfFilesFolder));

      RuntimeParameters.ParametersTable.Clear();
      // With an Oracle database type the database folder still defaults under the install folder,
      // but the seeded MDF key is removed and no LDF key is produced.
      Set(PublicConstants.FullMode, "1", PublicConstants.DatabaseType, "Oracle", PublicConstants.InstallLocation, "/site",
          PublicConstants.MdfFilesFolder, "/db/MDF");
      Assert.True(new DestinationFoldersAction().Perform());
      Assert.Equal(Path.Combine("/site", "Databases"), Get(PublicConstants.DatabaseFolder));
      Assert.Null(Get(PublicConstants.MdfFilesFolder));
      Assert.Null(Get(PublicConstants.LdfFilesFolder));
    }

    [Fact]
    public void DestinationFoldersNeedTheInstallFolderAndTheDatabaseType()
    {
      // DatabaseType is missing, so Perform must return false.
      Set(PublicConstants.FullMode, "1", PublicConstants.InstallLocation, "/site");
      Assert.False(new DestinationFoldersAction().Perform());
    }

    [Fact]
    public void SqlServerParametersTakeThePrefixFromTheInstanceName()
    {
      // With no SqlDbPrefix seeded, the instance name "Shop" becomes the prefix and
      // SqlPrefixPhysicalFiles is set to "1". In full mode the admin user and password are copied
      // into the config credentials, and OracleDllPath is removed for an "mssql" database.
      Set(PublicConstants.DatabaseType, "mssql", PublicConstants.FullMode, "1", PublicConstants.InstanceName, "Shop",
          PublicConstants.SqlServerUser, "sa", PublicConstants.SqlServerPassword, "secret", PublicConstants.OracleDllPath, "/oracle/bin");

      Assert.True(new DatabaseParametersAction().Perform());

      Assert.Equal("Shop", Get(PublicConstants.SqlDbPrefix));
      Assert.Equal("1", Get(PublicConstants.SqlPrefixPhysicalFiles));
      Assert.Equal("sa", Get(PublicConstants.SqlServerConfigUser));
      Assert.Equal("secret", Get(PublicConstants.SqlServerConfigPassword));
      Assert.Null(Get(PublicConstants.OracleDllPath));
    }

    [Fact]
    public void SqlServerConfigCredentialsFollowTheMode()
    {
      // In database-only mode the seeded prefix "db" is kept, and the seeded config user and
      // password are removed.
      Set(PublicConstants.DatabaseType, "mssql", PublicConstants.DatabaseOnlyMode, "1", PublicConstants.SqlDbPrefix, "db",
          PublicConstants.SqlServerUser, "sa", PublicConstants.SqlServerConfigUser, "app", PublicConstants.SqlServerConfigPassword, "pw");
      new DatabaseParametersAction().Perform();
      Assert.Equal("db", Get(PublicConstants.SqlDbPrefix));
      Assert.Null(Get(PublicConstants.SqlServerConfigUser));
      Assert.Null(Get(PublicConstants.SqlServerConfigPassword));

      RuntimeParameters.ParametersTable.Clear();
      // In client-only mode the seeded config user "app" is kept, the missing config password is
      // filled from SqlServerPassword, and the admin user and password are then removed.
      Set(PublicConstants.DatabaseType, "mssql", PublicConstants.ClientOnlyMode, "1",
          PublicConstants.SqlServerUser, "sa", PublicConstants.SqlServerPassword, "secret", PublicConstants.SqlServerConfigUser, "app");
      new DatabaseParametersAction().Perform();
      Assert.Equal("app", Get(PublicConstants.SqlServerConfigUser));
      Assert.Equal("secret", Get(PublicConstants.SqlServerConfigPassword));
      Assert.Null(Get(PublicConstants.SqlServerUser));
      Assert.Null(Get(PublicConstants.SqlServerPassword));
    }
  }
}
