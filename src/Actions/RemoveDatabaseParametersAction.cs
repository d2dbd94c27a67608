/*
 * Clears the stored SQL Server and Oracle connection settings, credentials and prefixes from the
 * runtime parameters so that none of them remains set for later steps; it always returns true.
 */
using FenraLia.Constants;
using FenraLia.Core.Intefaces;
using FenraLia.RuntimeInfo;

namespace FenraLia.Actions
{
  public class RemoveDatabaseParametersAction : IAction
  {
    #region IAction Members

    public bool Perform()
    {
      // Clear database parameters
      RuntimeParameters.RemoveParameter(PublicConstants.SqlServerUser);
      RuntimeParameters.RemoveParameter(PublicConstants.SqlServerPassword);
      RuntimeParameters.RemoveParameter(PublicConstants.SqlDbPrefix);
      RuntimeParameters.RemoveParameter(PublicConstants.SqlServerConfigUser);
      RuntimeParameters.RemoveParameter(PublicConstants.SqlServerConfigPassword);
      RuntimeParameters.RemoveParameter(PublicConstants.SqlPrefixPhysicalFiles);
      RuntimeParameters.RemoveParameter(PublicConstants.OracleTablespace);
      RuntimeParameters.RemoveParameter(PublicConstants.OraclePrefix);
      RuntimeParameters.RemoveParameter(PublicConstants.OracleClient);
      RuntimeParameters.RemoveParameter(PublicConstants.OracleInstance);
      RuntimeParameters.RemoveParameter(PublicConstants.OracleSystemPassword);
      // Removal is unconditional whatever database type is selected, so the SQL Server and Oracle
      // values are all removed together.
      return true;
    }

    #endregion
  }
}
