/*
 * Validates a bound value by passing its string form to Checkers.HasNotSpecialCharButSpace and
 * using that result as validity. A null value always passes, and ErrorText is attached either way.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Microsoft.Win32;
using System.Globalization;
using FenraLia.Core.Tools.Functions;

namespace FenraLia.Validation.ValidationRules
{
    public class HasNotSpecialCharactersButSpaceRule : ValidationRuleExt
    {
        public override ValidationResult Validate(Object value, CultureInfo cultureInfo)
        {
            if (value == null)
            {
                return new ValidationResult(true, this.ErrorText);
            }
            else
            {
                return new ValidationResult(Checkers.HasNotSpecialCharButSpace(value.ToString()), ErrorText);
            }
        }
    }
}
