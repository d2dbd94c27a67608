/*
 * Same shape as the space-tolerant rule: a null value passes, and any other value is valid exactly
 * when Checkers.HasNotSpecialChar accepts its ToString() text.
 */
using System;
using System.Windows.Controls;
using System.Globalization;
using FenraLia.Core.Tools.Functions;

namespace FenraLia.Validation.ValidationRules
{
    public class HasNotSpecialCharactersRule : ValidationRuleExt
    {
        public override ValidationResult Validate(Object value, CultureInfo cultureInfo)
        {
            if (value == null)
            {
                return new ValidationResult(true, this.ErrorText);
            }
            else
            {
                return new ValidationResult(Checkers.HasNotSpecialChar(value.ToString()), ErrorText);
            }
        }
    }
}
