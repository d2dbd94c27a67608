/*
 * Accepts only text that parses as an unsigned 32-bit integer: "0" and "4294967295" pass, while
 * null, "", "-1" and "1.5" fail.
 */
namespace FenraLia.Validation.ValidationRules
{
  using System.Windows.Controls;

  public class IntegerValueRule : ValidationRuleExt
  {
    public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
    {
      uint parsed;
      return value != null && uint.TryParse(value.ToString(), out parsed) ? new ValidationResult(true, this.ErrorText) : new ValidationResult(false, this.ErrorText);
    }
  }
}
