namespace FenraLia.Validation.ValidationRules
{
  using System.Windows.Controls;
  using System.Globalization;
  using FenraLia.Core.Tools.Functions;

  public class NotEmptyValueRule : ValidationRuleExt
  {
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
      // Null fails here, unlike most rules, which let null through.
      return new ValidationResult(value != null && Checkers.NotNullOrEmpty(value.ToString()), this.ErrorText);
    }
  }
}
