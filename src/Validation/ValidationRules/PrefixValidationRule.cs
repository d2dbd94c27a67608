/*
 * Valid only for non-null text that Checkers.HasNotSpecialChar accepts and that has at most 24
 * characters; 25 characters fail.
 */
namespace FenraLia.Validation.ValidationRules
{
  using System.Windows.Controls;
  using System.Globalization;
  using FenraLia.Core.Tools.Functions;

  public class PrefixValidationRule : ValidationRuleExt
  {
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
      return new ValidationResult(value != null && Checkers.HasNotSpecialChar(value.ToString()) && !(value.ToString().Length > 24), this.ErrorText);
    }
  }
}
