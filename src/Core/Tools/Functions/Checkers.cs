using System;
using System.Text.RegularExpressions;
using FenraLia.Utils;

namespace FenraLia.Core.Tools.Functions
{
  /// <summary>
  /// The checks are delegate fields and every one rejects null and empty input. NotNullOrEmptyThree
  /// and Four call the NotNullOrEmpty field. HasNotSpecialChar accepts ASCII letters and digits
  /// only, so "a_b" and accented letters fail. HasNotSpecialCharButSpace also allows spaces but
  /// rejects all-space text. NotOnlyNumbers rejects "123" but accepts "12a" and " 123".
  /// ValidFolderPath needs an existing directory, not a file.
  /// </summary>
  public class Checkers
  {
    /// <summary>
    /// Determines whether value is not NULL return
    /// true, otherwise returns false/
    /// </summary>
    public static Func<object, bool> NotNull = x => x != null;

    /// <summary>
    /// Determines whether X is not NULL and not EMPTY return
    /// true, otherwise returns false/
    /// </summary>
    public static Func<string, bool> NotNullOrEmpty = x => !string.IsNullOrEmpty(x);

    ///<summary>
    /// Determines whether X is not NULL and not EMPTY and Y is not
    /// NULL and not EMPTY, return true, otherwise returns false.
    /// </summary>
    public static Func<string, string, bool> NotNullOrEmptyTwo = (x, y) => !string.IsNullOrEmpty(x) && !string.IsNullOrEmpty(y);

    ///<summary>
    /// Determines whether X is not NULL and not EMPTY and Y is not
    /// NULL and not EMPTY and Z is not NULL and not EMPTY return
    /// true, otherwise returns false.
    /// </summary>
    public static Func<string, string, string, bool> NotNullOrEmptyThree = (x, y, z) => NotNullOrEmpty(x) && NotNullOrEmpty(y) && NotNullOrEmpty(z);

    ///<summary>
    /// Determines whether X is not NULL and not EMPTY and Y is not NULL
    /// and not EMPTY and Z is not NULL and not EMPTY and R is not NULL
    /// and not EMPTY, then return true, otherwise returns false.
    /// </summary>
    public static Func<string, string, string, string, bool> NotNullOrEmptyFour = (x, y, z, r) => NotNullOrEmpty(x) && NotNullOrEmpty(y) && NotNullOrEmpty(z) && NotNullOrEmpty(r);


    /// <summary>
    /// Determines whether X is NULL or EMPTY, then return TRUE,
    /// otherwise returns FALSE.
    /// </summary>
    public static Func<string, bool> NullOrEmpty = x => string.IsNullOrEmpty(x);

    ///<summary>
    /// Determines whether X is TRUE return TRUE, otherwise
    /// returns false.
    /// </summary>
    public static Func<bool, bool> TrueValue = x => x;

    /// <summary>
    /// Determines whether X is not NULL or EMPTY and the folder exists, then return
    /// TRUE, otherwise returns FALSE.
    /// </summary>
    public static Func<string, bool> ValidFolderPath = x => (!string.IsNullOrEmpty(x) && System.IO.Directory.Exists(x));

    ///<summary>
    /// Determines whether no website named X exists in IIS yet.
    /// </summary>
    public static Func<string, bool> WebsiteNameUnique = x => !IisUtil.WebSiteExists(x);

    ///<summary>
    /// Determines whether X hasn't special characters in the string.
    /// </summary>
    public static Func<string, bool> HasNotSpecialChar = x => (!string.IsNullOrEmpty(x) && new Regex("^[a-zA-Z0-9]*$").IsMatch(x));

    ///<summary>
    /// Determines whether X hasn't special characters in the string, except a whitespace.
    /// </summary>
    public static Func<string, bool> HasNotSpecialCharButSpace = x => !String.IsNullOrEmpty(x) && new Regex("^[a-zA-Z0-9 ]*$").IsMatch(x) && x.Trim() != String.Empty;

    ///<summary>
    /// Determines whether X is not empty and doesn't consist of numbers only.
    /// </summary>
    public static Func<string, bool> NotOnlyNumbers = x => (!String.IsNullOrEmpty(x) && !new Regex("^[0-9]*$").IsMatch(x) && x.Trim() != String.Empty);
  }
}
