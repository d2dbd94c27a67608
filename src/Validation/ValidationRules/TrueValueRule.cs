/*
 * Valid only when the value's text parses as a bool and Checkers.TrueValue accepts the parsed
 * result; null and unparsable text such as "yes" fail.
 */
using System.Windows.Controls;
using System.Globalization;
using FenraLia.Core.Tools.Functions;

namespace FenraLia.Validation.ValidationRules
{
    public class TrueValueRule : ValidationRuleExt
    {
        #region Override methods

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            bool parsed;
            return value != null && bool.TryParse(value.ToString(), out parsed) ? new ValidationResult(Checkers.TrueValue(parsed), this.ErrorText) : new ValidationResult(false, this.ErrorText);
        }

        #endregion
    }
}
