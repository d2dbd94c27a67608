/*
 * Carries the result of SQLUtil.TestSqlServerConnection: 0 is success, 1 not sysadmin, 2 a server
 * version too old (the version is the message), 3 instance not local, and -1 an exception with its
 * message.
 */
namespace FenraLia.Utils
{
  public class SqlConnectionResult
  {
    #region Fields

    private int m_ErrorCode;
    private string m_ErrorMessage;

    #endregion

    #region .Ctor

    public SqlConnectionResult(int errorCode, string errorMessage)
    {
      ErrorCode = errorCode;
      ErrorMessage = errorMessage;
    }

    #endregion

    #region Properties

    public int ErrorCode
    {
      get
      {
        return m_ErrorCode;
      }

      private set
      {
        m_ErrorCode = value;
      }
    }

    public string ErrorMessage
    {
      get
      {
        return m_ErrorMessage;
      }

      private set
      {
        m_ErrorMessage = value;
      }
    }

    #endregion
  }
}
