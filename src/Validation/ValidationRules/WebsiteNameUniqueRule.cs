/*
 * Checks the website name through Checkers.WebsiteNameUnique, but when IisUtil.Version is below 6,
 * every value passes unchecked.
 */
namespace FenraLia.Validation.ValidationRules
{
  using System;
  using System.Globalization;
  using System.Windows.Controls;
  using FenraLia.RuntimeInfo;
  using FenraLia.Utils;
  using FenraLia.Core.Tools.Functions;

  public class WebsiteNameUniqueRule : ValidationRuleExt
  {
    /// <summary>
    /// Validator for internet information services name.
    /// </summary>
    /// <returns>True if name is valid.</returns>
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
      if (IisUtil.Version < 6)
      {
        // Both results carry null error content rather than ErrorText.
        return new ValidationResult(true, null);
      }

      return new ValidationResult(value != null && Checkers.WebsiteNameUnique(value.ToString()), null);
    }
  }
}
