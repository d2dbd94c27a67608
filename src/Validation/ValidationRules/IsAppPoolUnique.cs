/*
 * Accepts a non-empty application pool name only when Checkers.HasNotSpecialCharButSpace accepts
 * it and IisUtil.ApplicationPoolExists reports no pool by that name; null or empty input passes.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

using Microsoft.Win32;

using FenraLia.Core.Tools.Functions;
using FenraLia.Utils;

namespace FenraLia.Validation.ValidationRules
{
    public class IsAppPoolUnique : ValidationRuleExt
    {
        #region Methods

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (value != null && (!String.IsNullOrEmpty(value.ToString())))
            {
                // Because && short-circuits, the pool lookup runs only after the character check
                // succeeds.
                return new ValidationResult(Checkers.HasNotSpecialCharButSpace(value.ToString()) && !(IisUtil.ApplicationPoolExists(value as String)), this.ErrorText);
            }
            return new ValidationResult(true, this.ErrorText);
        }

        #endregion
    }
}
