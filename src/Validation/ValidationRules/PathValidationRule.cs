/*
 * Accepts null or empty input. Any other text must start with a drive letter and colon or with a
 * backslash, followed by a lone backslash or by backslash-led segments.
 */
using System;
using System.Windows.Controls;

using System.Text.RegularExpressions;
using System.Windows;

using Microsoft.Win32;
using System.Globalization;

namespace FenraLia.Validation.ValidationRules
{
    /// <summary>
    /// Represents path validation rule.
    /// </summary>
    public class PathValidationRule : ValidationRuleExt
    {
        #region Methods

        /// <summary>
        /// Validates value.
        /// </summary>
        /// <param name="value">The value for validation.</param>
        /// <param name="cultureInfo">Culture info</param>
        /// <returns>Validation result.</returns>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // Examples: "C:\" and "C:\Inetpub\wwwroot" match, as does "\\server\share". "C:" alone
            // fails because a backslash part is required, "C:/x" fails on the slash, and "D:\a|b"
            // fails because '|' is excluded after a segment's first character.
            string pattern = @"^(([a-zA-Z]\:)|(\\))(\\{1}|((\\{1})[^\\]([^/:*?<>""|]*))+)$";
            // Null becomes empty text, so null takes the same early pass as an empty string.
            string parameter = value != null ? value.ToString() : String.Empty;
            if (String.IsNullOrEmpty(parameter))
            {
                return new ValidationResult(true, ErrorText);
            }

            return new ValidationResult(Regex.IsMatch(parameter, pattern), ErrorText);
        }

        #endregion
    }
}
