/*
 * Runs an ordered list of WPF ValidationRules against one value and stops at the first failure.
 * Errors is cleared on each call. It then holds the failing rule's ErrorText when that rule
 * implements IValidationRule and has text. A null or empty list validates as true.
 */
using FenraLia.Core.Intefaces;
using System.Collections.Generic;
using System.Windows.Controls;

namespace FenraLia.Core.Validators
{
  public class ValidationRuleCollection
  {
    #region Fields

    private List<ValidationRule> validationRules = new List<ValidationRule>();
    private string errors;

    #endregion
    #region Public

    /// <summary>
    /// Gets or sets Rules.
    /// </summary>
    public List<ValidationRule> Rules
    {
      get
      {
        return validationRules;
      }

      set
      {
        validationRules = value;
      }
    }

    public string Errors
    {
      get { return errors; }
      set { errors = value; }
    }

    public bool Validate(object value)
    {
      Errors = string.Empty;
      if (validationRules != null && validationRules.Count > 0)
      {
        foreach (ValidationRule validationRule in validationRules)
        {
          // Each rule is called with a null CultureInfo.
          if (!validationRule.Validate(value, null).IsValid)
          {
            var rule = validationRule as IValidationRule;
            if (rule != null && !string.IsNullOrEmpty(rule.ErrorText))
            {
              Errors = rule.ErrorText;
            }

            return false;
          }
        }
      }

      return true;
    }

    #endregion 
  }
}
