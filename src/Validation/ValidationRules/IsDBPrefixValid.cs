/*
 * Allows a prefix made only of letters, digits, '@', '#', '$' and '_' that does not start with
 * "##" or "@@". Null, empty or non-string values pass, because "as string" turns a non-string into
 * null.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows.Controls;

namespace FenraLia.Validation.ValidationRules
{
    public class IsDBPrefixValid : ValidationRuleExt
    {
        #region Methods

        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            string prefix = value as string;
            if (!string.IsNullOrEmpty(prefix))
            {
                Regex regex = new Regex("^[a-zA-Z0-9@#$_]*$");
                return new ValidationResult(regex.IsMatch(prefix) && !prefix.StartsWith("##") && !prefix.StartsWith("@@"), this.ErrorText);
            }

            return new ValidationResult(true, this.ErrorText);
        }

        #endregion
    }
}
