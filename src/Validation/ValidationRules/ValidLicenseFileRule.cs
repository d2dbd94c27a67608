/*
 * Accepts a license file path only if the file exists and the expiration returned by
 * LicenseParser.GetLicenseExt is later than the current local time. Null, empty or missing paths
 * fail.
 */
namespace FenraLia.Validation.ValidationRules
{
  using System;
  using System.IO;
  using System.Windows.Controls;
  using System.Globalization;
  using FenraLia.Core.Tools.License;

  public class ValidLicenseFileRule : ValidationRuleExt
  {
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
      string file = value != null ? value.ToString() : string.Empty;

      // Check if the license file exists
      if ((!string.IsNullOrEmpty(file)) && File.Exists(file))
      {
        var licenseInfo = LicenseParser.GetLicenseExt(file, "SiteCore.License");

        return new ValidationResult(licenseInfo.Expiration > DateTime.Now, this.ErrorText);
      }

      return new ValidationResult(false, this.ErrorText);
    }
  }
}
