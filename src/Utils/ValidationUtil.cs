/*
 * Ties a Next button to a ComplexValidator built over the given controls, so the button's
 * IsEnabled follows, one way, the validator property named by ValidationPropertyName.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using FenraLia.Core.Validators;
using FenraLia.Validation.ValidationRules;

namespace FenraLia.Utils
{
  public class ValidationUtil
  {
    public static void Validate(List<object> controls, Button nextButton)
    {
      // A null or empty control list, or a null button, leaves the button untouched.
      if (controls == null || controls.Count <= 0 || nextButton == null)
      {
        return;
      }

      ComplexValidator complexValidator = new ComplexValidator(controls);
      BindButton(nextButton, UIElement.IsEnabledProperty, complexValidator, nextButton);

    }
    private static void BindButton(DependencyObject obj, DependencyProperty dp, ComplexValidator validator, DependencyObject nextButton)
    {
      if (obj == null || dp == null || validator == null || nextButton == null)
        return;

      // Clearing first means a repeat call for the same button drops the earlier validator's
      // binding.
      BindingOperations.ClearBinding(nextButton, dp);

      var binding = new Binding(validator.ValidationPropertyName)
                    {
                      Source = validator,
                      Mode = BindingMode.OneWay,
                      UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                    };

      BindingOperations.SetBinding(obj, dp, binding);
    }
  }
}
