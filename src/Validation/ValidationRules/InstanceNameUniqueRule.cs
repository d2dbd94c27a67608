/*
 * Rejects a value whose string form SitecoreInstances.IsInstanceInstalled reports as installed.
 * Any other value passes, including null, which skips the lookup.
 */
using FenraLia.Utils;
using System.Windows.Controls;
using System.Globalization;

namespace FenraLia.Validation.ValidationRules
{
    public class InstanceNameUniqueRule : ValidationRuleExt
    {
        #region Override methods

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (value != null && SitecoreInstances.IsInstanceInstalled(value.ToString()))
            {
                return new ValidationResult(false, this.ErrorText);
            }

            return new ValidationResult(true, this.ErrorText);
        }

        #endregion
    }
}
