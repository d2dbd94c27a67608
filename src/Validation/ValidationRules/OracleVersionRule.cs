/*
 * Compares the VERSION value that OracleUtil.GetOracleRegistryValue reads for the entered value
 * against the ORACLE_VERSION runtime parameter.
 */
using System;
using FenraLia.Core.TraceListener;
using System.Windows.Controls;
using FenraLia.Utils;
using FenraLia.RuntimeInfo;

namespace FenraLia.Validation.ValidationRules
{
    public class OracleVersionRule : ValidationRuleExt
    {
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            string requiredVersion = RuntimeParameters.GetStringParameter("ORACLE_VERSION");
            // If the required version or the input is empty, or the registry VERSION value is
            // empty, the rule passes.
            if (value != null && !string.IsNullOrEmpty(requiredVersion) && !string.IsNullOrEmpty(value.ToString()))
            {
                string oracleVersion = OracleUtil.GetOracleRegistryValue(value.ToString(), "VERSION");
                if (!string.IsNullOrEmpty(oracleVersion))
                {
                    // This is a case-insensitive prefix match: a required version of "11" accepts
                    // "11.2.0" and rejects "12.1".
                    return new ValidationResult(oracleVersion.StartsWith(requiredVersion, StringComparison.OrdinalIgnoreCase), this.ErrorText);
                }
            }
            return new ValidationResult(true, this.ErrorText);
        }
    }
}
