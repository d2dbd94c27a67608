using System.Reflection;
using FenraLia.Utils;
using Xunit;

namespace FenraLia.Tests
{
  public class AccountsTests : TestBase
  {
    /// <summary>
    /// The account search lists each user with the organizational unit read from its path.
    /// </summary>
    [Fact]
    public void OrganizationalUnitIsReadWholeFromTheAdsPath()
    {
      MethodInfo ou = typeof(ADUtil).GetMethod("GetOUFromAdspath", BindingFlags.NonPublic | BindingFlags.Static);

      Assert.Equal("Sales Team", ou.Invoke(null, new object[] { "LDAP://dc1/CN=Ann,OU=Sales Team,OU=North-East,DC=corp,DC=com" }));
      Assert.Equal(string.Empty, ou.Invoke(null, new object[] { "LDAP://dc1/CN=Ann,CN=Users,DC=corp,DC=com" }));
    }
  }
}
