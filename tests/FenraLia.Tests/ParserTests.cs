/*
 * Tests the text parsers. It covers date parsing with a fallback, view conditions evaluated
 * against runtime parameters, joining of MSI command-line parts, and the checker functions behind
 * validation rules. The checker test relies on TestBase's fake IIS config, which lists a site
 * named Shop1.
 */
using System;
using System.Globalization;
using FenraLia.Core.Parcers;
using FenraLia.Core.Tools.Functions;
using FenraLia.RuntimeInfo;
using Xunit;

namespace FenraLia.Tests
{
  public class ParserTests : TestBase
  {
    /// <summary>
    /// A fixed, unlikely date, so an assertion can tell "fell back" apart from "parsed".
    /// </summary>
    private static readonly DateTime Fallback = new DateTime(1999, 9, 9);

    [Fact]
    public void DatesAreReadFromKeywordsIsoFormsTicksAndTheCulture()
    {
      var culture = CultureInfo.GetCultureInfo("en-US");
      // Keywords match regardless of case. Only the date part is compared, so the time of day the
      // test runs doesn't matter.
      Assert.Equal(DateTime.Now.AddDays(1).Date, Parser.ParseDateTime("TOMORROW", Fallback, culture).Date);
      Assert.Equal(DateTime.Now.AddDays(-1).Date, Parser.ParseDateTime("yesterday", Fallback, culture).Date);
      Assert.Equal(new DateTime(2020, 1, 2), Parser.ParseDateTime("20200102", Fallback, culture));
      Assert.Equal(new DateTime(2020, 1, 2, 3, 4, 5), Parser.ParseDateTime("20200102T030405", Fallback, culture));
      // A tick count after the colon wins over the date and time before it.
      Assert.Equal(new DateTime(630000000000000000L), Parser.ParseDateTime("20200102T030405:630000000000000000", Fallback, culture));
      // Under en-US, 01/02/2020 is read month first, as 2 January.
      Assert.Equal(new DateTime(2020, 1, 2), Parser.ParseDateTime("01/02/2020", Fallback, culture));
    }

    [Fact]
    public void UnreadableDatesGiveTheDefault()
    {
      var culture = CultureInfo.GetCultureInfo("en-US");
      // Month 13 makes the compact form invalid, so the fallback comes back.
      Assert.Equal(Fallback, Parser.ParseDateTime("20201301", Fallback, culture));
      Assert.Equal(Fallback, Parser.ParseDateTime("soon", Fallback, culture));
      Assert.Equal(Fallback, Parser.ParseDateTime(null, Fallback, culture));
    }

    [Fact]
    public void ViewConditionsMatchSetValues()
    {
      RuntimeParameters.SetParameter("SC_DBTYPE", "oracle");
      RuntimeParameters.SetParameter("SC_FULL", "1");

      // Conditions joined by ";" must all hold, and "|" lists alternatives for one parameter. Here
      // oracle matches the second alternative and SC_FULL is 1.
      Assert.True(ViewConditionsParser.GetConditionResult("SC_DBTYPE=mssql|oracle;SC_FULL=1"));
      Assert.False(ViewConditionsParser.GetConditionResult("SC_DBTYPE=mssql"));
      Assert.False(ViewConditionsParser.GetConditionResult("SC_DBTYPE!=oracle"));
      Assert.True(ViewConditionsParser.GetConditionResult("SC_DBTYPE!=mssql;SC_FULL=1"));
      // Value comparison is case-sensitive: "Oracle" doesn't match the stored "oracle".
      Assert.False(ViewConditionsParser.GetConditionResult("SC_FULL=1;SC_DBTYPE=Oracle"));
      // An unset parameter fails "=" and passes "!=".
      Assert.False(ViewConditionsParser.GetConditionResult("SC_DBONLY=1"));
      Assert.True(ViewConditionsParser.GetConditionResult("SC_DBONLY!=1"));
      // An empty condition string counts as true.
      Assert.True(ViewConditionsParser.GetConditionResult(string.Empty));
    }

    [Fact]
    public void CommandLineValuesAreJoinedWithATrailingSpace()
    {
      // Every part is followed by one space and null counts as empty, so the result is "/i" + " "
      // + "" + " " + "REINSTALLMODE=dmus" + " ".
      Assert.Equal("/i  REINSTALLMODE=dmus ", MSICommandsParser.CombineParameters("/i", null, "REINSTALLMODE=dmus"));
      Assert.Equal(string.Empty, MSICommandsParser.CombineParameters());
    }

    [Fact]
    public void CheckersBehindTheValidationRules()
    {
      Assert.False(Checkers.NotOnlyNumbers("123"));
      Assert.True(Checkers.NotOnlyNumbers("12a"));
      Assert.True(Checkers.HasNotSpecialChar("Shop1"));
      Assert.False(Checkers.HasNotSpecialChar("Shop_1"));
      Assert.True(Checkers.HasNotSpecialCharButSpace("My Shop"));
      // Spaces alone are rejected even though spaces are allowed in the name.
      Assert.False(Checkers.HasNotSpecialCharButSpace("   "));
      Assert.True(Checkers.ValidFolderPath(this.Folder));
      Assert.False(Checkers.ValidFolderPath(this.Folder + "/missing"));
      Assert.False(Checkers.NotNullOrEmptyThree("a", string.Empty, "c"));
      // Shop1 already exists as a site in the IIS config that TestBase writes, so it isn't unique.
      Assert.False(Checkers.WebsiteNameUnique("Shop1"));
      Assert.True(Checkers.WebsiteNameUnique("Shop2"));
    }
  }
}
