using FenraLia.Core.Tools.Functions;
using Xunit;

namespace FenraLia.Tests
{
  public class CheckersTests
  {
    [Fact]
    public void NotOnlyNumbersRejectsDigitsAlone()
    {
      Assert.False(Checkers.NotOnlyNumbers("123"));
      Assert.True(Checkers.NotOnlyNumbers("12a"));
    }
  }
}
