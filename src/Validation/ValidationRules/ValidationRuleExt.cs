using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Controls;

using FenraLia.Core.Intefaces;
using FenraLia.Utils;

namespace FenraLia.Validation.ValidationRules
{
  /// <summary>
  /// Base validation rule. Its own Validate always reports valid, with ErrorText attached.
  /// </summary>
  public class ValidationRuleExt : ValidationRule, IValidationRule
  {
    private string errorText;

    public string Value { get; set; }

    /// <summary>
    /// Gets or sets the error text.
    /// </summary>
    /// <value>The error text.</value>
    [DefaultValue("")]
    public string ErrorText
    {
      get
      {
        // A resource found under ErrorTextResourceKey takes precedence over the text set directly.
        // The set text is used only when the key is empty or the lookup returns an empty value.
        if (!String.IsNullOrEmpty(ErrorTextResourceKey))
        {
          // Attempt to fetch resource item...
          string value = ResourcesUtil.GetResourceValue(ErrorTextResourceKey);
          if (!String.IsNullOrEmpty(value))
            return value;
        }

        return errorText;
      }
      set
      {
        errorText = value;
      }
    }

    /// <summary>
    /// Gets or sets the error text resource key.
    /// </summary>
    /// <value>The error text resource key.</value>
    [DefaultValue("")]
    public string ErrorTextResourceKey { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether [enable change].
    /// </summary>
    /// <value><c>true</c> if [enable change]; otherwise, <c>false</c>.</value>
    [DefaultValue(false)]
    public bool EnableChange { get; set; }

    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
      return new ValidationResult(true, ErrorText);
    }
  }
}
