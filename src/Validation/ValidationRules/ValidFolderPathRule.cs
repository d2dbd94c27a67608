/*
 * Passes a non-null value whose string form Checkers.ValidFolderPath accepts; a null value always
 * fails.
 */
using System;
using System.Windows.Controls;
using System.Globalization;
using FenraLia.Core.Tools.Functions;

namespace FenraLia.Validation.ValidationRules
{
    public class ValidFolderPathRule : ValidationRuleExt
    {
        public override ValidationResult Validate(Object value, CultureInfo cultureInfo)
        {
            return new ValidationResult(value != null && Checkers.ValidFolderPath(value.ToString()), ErrorText);
        }
    }
}
