/*
 * Checks the value's string form through Checkers.NotOnlyNumbers and reports the outcome as
 * validity; a null value counts as valid.
 */
using System.Windows.Controls;
using System.Globalization;
using FenraLia.Core.Tools.Functions;

namespace FenraLia.Validation.ValidationRules
{
    public class InstanceNameValidSyntaxRule : ValidationRuleExt
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // Both branches assign result, so the single return serves null and non-null input
            // alike.
            ValidationResult result;

            if (value == null)
            {
                result = new ValidationResult(true, this.ErrorText);
            }
            else
            {
                result = new ValidationResult(Checkers.NotOnlyNumbers(value.ToString()), this.ErrorText);
            }

            return result;
        }
    }
}
