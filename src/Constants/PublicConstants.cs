namespace FenraLia.Constants
{
  /// <summary>
  /// Names of installer properties, resource keys, folders and XML attributes. Windows Installer
  /// treats a property name as public, and settable on the msiexec command line, only if it has no
  /// lower-case letters. So names here such as NET4_Installed or InstancesCount would be private if
  /// used as properties.
  /// </summary>
  public class PublicConstants
  {
    #region Install type constants

    /// <summary>
    /// Install type
    /// </summary>
    public static readonly string FullMode = "SC_FULL";
    /// <summary>
    /// Install type
    /// </summary>
    public static readonly string ClientOnlyMode = "SC_CLIENTONLY";
    /// <summary>
    /// Install type
    /// </summary>
    public static readonly string DatabaseOnlyMode = "SC_DBONLY";
    /// <summary>
    /// Install option
    /// </summary>
    public static readonly string SkipConfigureIis = "SKIPCONFIGUREIIS";
    /// <summary>
    /// Install option
    /// </summary>
    public static readonly string SkipInstallSqlData = "SKIPINSTALLSQLDATA";
    /// <summary>
    /// Install option
    /// </summary>
    public static readonly string SkipUninstallSqlData = "SKIPUNINSTALLSQLDATA";

    #endregion

    #region Data base constants

    /// <summary>
    /// Database type
    /// </summary>
    public static readonly string DatabaseType = "SC_DBTYPE";

    /// <summary>
    /// Path to license file
    /// </summary>
    public static readonly string LicensePath = "SC_LICENSE_PATH";

    /// <summary>
    /// Installer setting name for the instance. DefaultInstanceName below is a separate setting.
    /// </summary>
    public static readonly string InstanceName = "SC_INSTANCENAME";

    /// <summary>
    /// Database setting
    /// </summary>
    public static readonly string OracleClient = "SC_ORACLE_CLIENT";

    /// <summary>
    /// Database setting
    /// </summary>
    public static readonly string OracleTablespace = "SC_ORACLE_TABLESPACENAME";

    /// <summary>
    /// Database setting
    /// </summary>
    public static readonly string OracleInstance = "SC_ORACLE_INSTANCE";

    /// <summary>
    /// Database setting
    /// </summary>
    public static readonly string OracleSystemPassword = "SC_ORACLE_SYSTEMPASSWORD";

    /// <summary>
    /// Database setting
    /// </summary>
    public static readonly string OraclePrefix = "SC_ORACLE_PREFIX";

    /// <summary>
    /// Database setting
    /// </summary>
    public static readonly string OracleDataAccessVersion = "SC_ORACLE_DATAACCESS_VERSION";

    /// <summary>
    /// Database setting
    /// </summary>
    public static readonly string OracleVersion = "SC_ORACLE_VERSION";

    /// <summary>
    /// Database setting
    /// </summary>
    public static readonly string OracleTablespaceSpace = "SC_ORACLETABLESPACE_SPACE";

    /// <summary>
    /// Database setting
    /// </summary>
    public static readonly string OracleDllPath = "SC_ORACLEDLL_PATH";


    /// <summary>
    /// Database setting
    /// </summary>
    public static readonly string SqlServer = "SC_SQL_SERVER";

    /// <summary>
    /// Database setting
    /// </summary>
    public static readonly string SqlServerUser = "SC_SQL_SERVER_USER";

    /// <summary>
    /// Database setting
    /// </summary>
    public static readonly string SqlServerPassword = "SC_SQL_SERVER_PASSWORD";

    /// <summary>
    /// Database setting
    /// </summary>
    public static readonly string SqlDbPrefix = "SC_DBPREFIX";

    /// <summary>
    /// Database setting
    /// </summary>
    public static readonly string SqlServerConfigUser = "SC_SQL_SERVER_CONFIG_USER";

    /// <summary>
    /// Database setting
    /// </summary>
    public static readonly string SqlServerConfigPassword = "SC_SQL_SERVER_CONFIG_PASSWORD";

    /// <summary>
    /// Database setting
    /// </summary>
    public static readonly string SqlPrefixPhysicalFiles = "SC_PREFIX_PHYSICAL_FILES";
    #endregion

    #region Web folder

    /// <summary>
    /// Web folder
    /// </summary>
    public static readonly string InstallLocation = "INSTALLLOCATION";

    /// <summary>
    /// Data folder
    /// </summary>
    public static readonly string DataFolder = "SC_DATA_FOLDER";

    /// <summary>
    /// Databases folder
    /// </summary>
    public static readonly string DatabaseFolder = "SC_DB_FOLDER";

    /// <summary>
    /// MDF files folder
    /// </summary>
    public static readonly string MdfFilesFolder = "SC_MDF_FOLDER";


    /// <summary>
    /// LDF files folder
    /// </summary>
    public static readonly string LdfFilesFolder = "SC_LDF_FOLDER";

    #endregion

    #region Data Site IIS constants

    /// <summary>
    /// Set the name of IIS site name
    /// </summary>
    public static readonly string IisSiteName = "SC_IISSITE_NAME";

    /// <summary>
    /// Set the name of IIS application pool
    /// </summary>
    public static readonly string IisAppPoolName = "SC_IISAPPPOOL_NAME";

    /// <summary>
    /// Set the port number of IIS site,
    /// </summary>
    public static readonly string IisSitePort = "SC_IISSITE_PORT";

    /// <summary>
    /// Set the host name of header", in this case the value of IIS Site port will be ignored,
    /// </summary>
    public static readonly string IisSiteHeader = "SC_IISSITE_HEADER";

    /// <summary>
    /// Specifies IIS site ID,
    /// </summary>
    public static readonly string IisSiteID = "SC_IISSITE_ID";

    #endregion

    #region Net 4

    /// <summary>
    /// Net version
    /// </summary>
    public static readonly string NetVersion = "SC_NET_VERSION";

    /// <summary>
    /// Integrated pipeline mode
    /// </summary>
    public static readonly string IntegratedPipelineMode = "SC_INTEGRATED_PIPELINE_MODE";

    /// <summary>
    /// Net version 4 installed
    /// </summary>
    public static readonly string Net4Installed = "NET4_Installed";
    #endregion

    /// <summary>
    /// This is the name of an installer property, not the product's name itself.
    /// </summary>
    public static readonly string ProductName = "PRODUCTNAME";

    public static readonly string LogFile = "LOGFILE";

    public static readonly string HistoryFile = "HISTORYFILE";

    /// <summary>
    /// A setting name, not a database file name.
    /// </summary>
    public static readonly string MsiDatabaseName = "MSIDATABASENAME";

    public static readonly string DefaultInstanceName = "DEFAULTINSTANCENAME";

    /// <summary>
    /// The main window title resource key
    /// </summary>
    public static readonly string MainWindowTitle = "mainWindow.Title";

    /// <summary>
    /// The product registry key
    /// </summary>
    public static readonly string ProductRegistryKey = "PRODUCT_REGISTRY_KEY";

    public static readonly string RegistryRoot = "REGISTRY_ROOT";

    public static readonly string FoundryService = "FOUNDRY_SERVICE";

    public static readonly string DatabasesNames = "DATABASES_NAMES";

    public static readonly string RegisteredDatabases = "RegistrDBs";

    public static readonly string IsNewInstance = "NEWINSTANCE";

    public static readonly string InstancesCount = "InstancesCount";

    /// <summary>
    /// Matches a version of 4.0.30319 followed by a build number: "4.0.30319.17929" matches, while
    /// "4.0.30319" does not. The pattern is anchored only at the end, so "v4.0.30319.1" also
    /// matches.
    /// </summary>
    public static readonly string AspNet4RegularExpression = "4\\.0\\.30319\\.[0-9]+$";

    /// <summary>
    /// A key path relative to a registry hive. The doubled backslashes are C# escapes, giving
    /// SOFTWARE\Microsoft\ASP.NET.
    /// </summary>
    public static readonly string AspNetRegistryPath = "SOFTWARE\\Microsoft\\ASP.NET";

    /// <summary>
    /// Lower-case, so a comparison against a database type must ignore case or match this case
    /// exactly.
    /// </summary>
    public static readonly string Oracle = "oracle";

    public static readonly string MsSql = "mssql";

    public static readonly string Error = "Error";

    public static readonly string Warning = "Warning";

    /// <summary>
    /// Executable file names only, without a directory.
    /// </summary>
    public static readonly string SqlPlusExe = "sqlplus.exe";

    public static readonly string ImpExe = "imp.exe";

    public static readonly string TestConnection = "TEST_CONNECTION";

    /// <summary>
    /// Same name as the Windows environment variable PROCESSOR_ARCHITECTURE.
    /// </summary>
    public static readonly string ProcessorArchitecture = "PROCESSOR_ARCHITECTURE";

    public static readonly string X86 = "x86";

    public static readonly string X64 = "x64";

    /// <summary>
    /// Simple assembly name, without version, culture or public key token.
    /// </summary>
    public static readonly string OracleDataAccessAssemblyName = "Oracle.DataAccess";

    public static readonly string ChangeInstance = "CHANGEINSTANCE";

    public static readonly string Localhost = "localhost";

    /// <summary>
    /// Kept as a string because installer property values are strings. 80 is the standard HTTP
    /// port.
    /// </summary>
    public static readonly string DefaultWebSitePort = "80";

    /// <summary>
    /// "Data" folder
    /// </summary>
    public static readonly string Data = "Data";

    /// <summary>
    /// "Databases" folder
    /// </summary>
    public static readonly string Database = "Databases";

    /// <summary>
    /// "MDF" folder
    /// </summary>
    public static readonly string MDF = "MDF";

    /// <summary>
    /// "LDF" folder
    /// </summary>
    public static readonly string LDF = "LDF";

    #region XML attributes
    /// <summary>
    /// "IsCommandLineParameter" attribute
    /// </summary>
    public static readonly string IsCommandLineParameter = "IsCommandLineParameter";

    /// <summary>
    /// "Name" attribute
    /// </summary>
    public static readonly string Name = "Name";

    /// <summary>
    /// "Value" attribute
    /// </summary>
    public static readonly string Value = "Value";

    /// <summary>
    /// "Description" attribute
    /// </summary>
    public static readonly string Description = "Description";

    /// <summary>
    /// "Condition" attribute
    /// </summary>
    public static readonly string Condition = "Condition";

    /// <summary>
    /// "LocalResourceKey" attribute
    /// </summary>
    public static readonly string LocalResourceKey = "LocalResourceKey";

    /// <summary>
    /// "Type" attribute
    /// </summary>
    public static readonly string Type = "Type";

    /// <summary>
    /// "File" attribute
    /// </summary>
    public static readonly string File = "File";

    #endregion
  }
}
