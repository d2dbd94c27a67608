/*
 * Checks the install and update page configs as they are packaged in the program's WPF resources.
 * Each must have exactly one start page, and its pages must have compiled XAML. Its action types
 * must exist, its next pages must point at real pages, and its conditions may use only known keys.
 * Another test runs the DBVendor page's actions on a client-only SQL Server setup whose host can't
 * be reached. A third checks that named parameters and the license text are present.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Text.RegularExpressions;
using System.Xml;
using FenraLia.Actions;
using FenraLia.Constants;
using FenraLia.Core.Intefaces;
using FenraLia.RuntimeInfo;
using FenraLia.Utils;
using Xunit;

namespace FenraLia.Tests
{
  /// <summary>
  /// Reads the page configs as the program ships them, in its WPF resources.
  /// </summary>
  public class ConfigTests : TestBase
  {
    /// <summary>
    /// WPF compiles resources into the assembly's "FenraLia.g" resources under lower-case paths.
    /// This is why configs are named like "config/install.xml" and pages are stored as .baml.
    /// </summary>
    private static readonly ResourceManager PackagedResources = new ResourceManager("FenraLia.g", typeof(PublicConstants).Assembly);

    private static XmlDocument Load(string config)
    {
      var document = new XmlDocument();
      document.Load(PackagedResources.GetStream(config));
      return document;
    }

    /// <summary>
    /// The keys the pages' fields set, from their XAML.
    /// </summary>
    private static IEnumerable<string> PageKeys()
    {
      // Climbs from the test output folder to the first ancestor that holds src/Pages, where the
      // pages' XAML sits.
      var folder = new DirectoryInfo(System.AppDomain.CurrentDomain.BaseDirectory);
      while (!Directory.Exists(Path.Combine(folder.FullName, "src", "Pages")))
      {
        folder = folder.Parent;
      }

      string pages = Path.Combine(folder.FullName, "src", "Pages");
      // A match needs a space before Key and only word characters in the value, so
      // Key="SC_INSTANCENAME" yields SC_INSTANCENAME.
      return Directory.GetFiles(pages, "*.xaml")
        .SelectMany(file => Regex.Matches(File.ReadAllText(file), " Key=\"(\\w+)\"").Cast<Match>())
        .Select(match => match.Groups[1].Value);
    }

    [Theory]
    [InlineData("config/install.xml")]
    [InlineData("config/update.xml")]
    public void PagesActionsAndConditionsNameWhatExists(string config)
    {
      XmlDocument document = Load(config);
      var pages = document.SelectNodes("//Page").Cast<XmlElement>().ToList();
      var ids = pages.Select(page => page.GetAttribute("ID")).ToList();

      Assert.Single(pages, page => page.GetAttribute("State") == "Start");
      foreach (XmlElement page in pages)
      {
        Assert.Equal("FenraLia", page.GetAttribute("Assembly"));
        // A PageType of FenraLia.Pages.WelcomePage must have a pages/welcomepage.baml resource.
        string baml = "pages/" + page.GetAttribute("PageType").Replace("FenraLia.Pages.", string.Empty).ToLowerInvariant() + ".baml";
        Assert.NotNull(PackagedResources.GetStream(baml));
      }

      foreach (XmlElement action in document.SelectNodes("//Action"))
      {
        var type = typeof(IAction).Assembly.GetType(action.GetAttribute("ActionType"));
        // The type name is the failure message, so a failing run names the bad entry.
        Assert.True(type != null && typeof(IAction).IsAssignableFrom(type), action.GetAttribute("ActionType"));
      }

      foreach (XmlElement nextPage in document.SelectNodes("//NextPage"))
      {
        Assert.Contains(nextPage.GetAttribute("ID"), ids);
      }

      // A condition key counts as known when a page field sets it or the config declares it as a
      // Param.
      var known = new HashSet<string>(PageKeys().Concat(document.SelectNodes("//Param/@Name").Cast<XmlNode>().Select(name => name.Value)));
      foreach (XmlElement set in document.SelectNodes("//Condition.Set/Set"))
      {
        string condition = set.GetAttribute("Condition");
        // Each term is one bracketed comparison, such as [DBTYPE=mssql] or [MODE!=1].
        var terms = Regex.Matches(condition, "\\[\\w*!?=\\w*\\]").Cast<Match>().ToList();
        // Only terms of word characters are evaluated, so nothing else may stand between them.
        Assert.Equal(condition, string.Join("AND", terms.Select(term => term.Value)));
        foreach (Match term in terms)
        {
          // The key is the part before '!' or '=', so [MODE!=1] gives MODE.
          Assert.Contains(term.Value.Trim('[', ']').Split('!', '=')[0], known);
        }
      }
    }

    [Fact]
    public void ClientOnlySqlServerTestsTheInstallCredentialsBeforeTheyAreRemoved()
    {
      // Sets up client-only MSSQL with a host under the reserved .invalid domain, which never
      // resolves, so the connection test has to fail.
      RuntimeParameters.SetParameter(PublicConstants.DatabaseType, "mssql");
      RuntimeParameters.SetParameter(PublicConstants.ClientOnlyMode, "1");
      RuntimeParameters.SetParameter(PublicConstants.SqlServer, "nohost.invalid");
      RuntimeParameters.SetParameter(PublicConstants.SqlServerUser, "sa");
      RuntimeParameters.SetParameter(PublicConstants.SqlServerPassword, "secret");

      foreach (XmlElement action in Load("config/install.xml").SelectNodes("//Page[@ID='DBVendor']/Action"))
      {
        var type = typeof(IAction).Assembly.GetType(action.GetAttribute("ActionType"));
        if (type != typeof(DatabaseTestConnectionAction))
        {
          // Every other action on the page must succeed, taken in the order the config lists them.
          Assert.True(((IAction)System.Activator.CreateInstance(type)).Perform());
          continue;
        }

        // SqlTestConnection names MessageBox, which Mono can't load, so the connection it builds
        // is built and tried here the way it builds and tries it.
        var build = type.GetMethod("GetSqlConnectionString", BindingFlags.NonPublic | BindingFlags.Static);
        // The builder is given the parameters' key names, not their values.
        var connection = (string)build.Invoke(null, new object[] { PublicConstants.SqlServer, PublicConstants.SqlServerUser, PublicConstants.SqlServerPassword });
        Assert.False(string.IsNullOrEmpty(connection), "Connection string is empty");
        var result = SQLUtil.TestSqlServerConnection(connection, RuntimeParameters.GetStringParameter(PublicConstants.SqlServerConfigUser), true, false);
        // An unreachable server reports error code -1 together with a message.
        Assert.Equal(-1, result.ErrorCode);
        Assert.False(string.IsNullOrEmpty(result.ErrorMessage));
      }

      // After all of the page's actions have run, the SQL user must be gone from the parameters.
      Assert.Null(RuntimeParameters.GetStringParameter(PublicConstants.SqlServerUser));
    }

    [Fact]
    public void InstallParametersAreDefined()
    {
      XmlDocument document = Load("config/install.xml");
      foreach (string name in new[] { "PRODUCTNAME", "mainWindow.Title", "LOGFILE", "HISTORYFILE", "MSIDATABASENAME", "DEFAULTINSTANCENAME", "REGISTRY_ROOT", "InstancesCount", "SC_SQLSERVER_VERSION", "ORACLE_VERSION", "SC_ORACLE_DATAACCESS_VERSION" })
      {
        Assert.NotNull(document.SelectSingleNode("//Parameters/Param[@Name='" + name + "']"));
      }

      Assert.NotNull(document.SelectSingleNode("//Parameters/ParamObject[@Name='RegistrDBs']"));
      Assert.NotNull(PackagedResources.GetStream("documents/licenseagreement.txt"));
    }
  }
}
