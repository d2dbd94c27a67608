/*
 * Combines the validity of several ControlValue objects into one IsValid dependency property,
 * which is true only when no tracked entry is false. BindObjects runs from the constructor and
 * gives each qualifying ControlValue a sequential ID, recording its IsValid in a dictionary keyed
 * by that ID. PropertyChanged handlers then keep each entry current and recompute the total. For
 * visible FrameworkElements whose rules set EnableChange, IsEnabledChanged adds the entry when the
 * element becomes enabled and removes it when the element is disabled. As a result, disabled
 * controls do not hold the whole set invalid.
 */
using FenraLia.Core.DependencyObjects;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace FenraLia.Core.Validators
{
  public class ComplexValidator : DependencyObject
  {
    /// <summary>
    /// Registered as a journaled attached property whose default is true, so a validator with
    /// nothing bound reports valid.
    /// </summary>
    public static DependencyProperty IsValidProperty;

    private readonly Dictionary<object, object> dictionary = new Dictionary<object, object>();
    private int idNumber = 0;

    public ComplexValidator(List<object> controls)
    {
      if (controls != null && controls.Count > 0)
      {
        BindObjects(controls) ;
      }
    }

    static ComplexValidator()
    {
      IsValidProperty = DependencyProperty.RegisterAttached("IsValid", typeof(bool), typeof(ComplexValidator), new FrameworkPropertyMetadata { Journal = true, DefaultValue = true }, null);
    }

    #region Public 

    public bool IsValid
    {
      get
      {
        return (bool)GetValue(IsValidProperty);
      }

      set
      {
        SetValue(IsValidProperty, value);
      }
    }

    public string ValidationPropertyName
    {
      get { return "IsValid"; }
    }

    #endregion

    #region Private

    /// <summary>
    /// IDs restart at 0 on each call and overwrite ControlValue.ID, so they are unique only within
    /// this list. A FrameworkElement contributes through its DataContext, while any other object
    /// must itself be a ControlValue.
    /// </summary>
    private void BindObjects(List<object> objectList)
    {
      idNumber = 0;
      if (objectList != null && objectList.Count > 0)
      {
        foreach (object objectFromList in objectList)
        {
          var uiElement = objectFromList as FrameworkElement;
          if (uiElement != null)
          {
            ControlValue controlValue = uiElement.DataContext as ControlValue;
            if (controlValue != null && (controlValue.ValidationRule != null || (controlValue.ValidationRules != null && controlValue.ValidationRules.Rules.Count != 0)))
            {
              // Hidden or collapsed elements get no ID and are never tracked. Visible but disabled
              // elements get an ID but enter the dictionary only later, through
              // Control_IsEnabledChanged, and only if CheckEnable subscribed them.
              if (uiElement.Visibility == Visibility.Visible)
              {
                controlValue.ID = idNumber.ToString();
                idNumber++;
                if (uiElement.IsEnabled)
                {
                  AddPropertyChangedDelegate(controlValue);
                }

                CheckEnable(controlValue, uiElement);
              }
            }

          }
          else
          {
            ControlValue controlValue = objectFromList as ControlValue;
            // For plain ControlValue objects only Hidden excludes the value, so a Collapsed one is
            // still tracked.
            if (controlValue != null && (controlValue.ValidationRule != null || (controlValue.ValidationRules != null && controlValue.ValidationRules.Rules != null && controlValue.ValidationRules.Rules.Count > 0)) && controlValue.ControlVisibility != Visibility.Hidden)
            {
              controlValue.ID = idNumber.ToString();
              idNumber++;
              AddPropertyChangedDelegate(controlValue);
            }
          }
        }
      }

      // With nothing tracked the validator is valid; otherwise the stored flags decide.
      IsValid = dictionary.Count > 0 ? GetValidation(dictionary) : true;
    }

    private void AddPropertyChangedDelegate(ControlValue controlValue)
    {
      if (controlValue != null)
      {
        // Add would throw on a duplicate key; within BindObjects each call follows a fresh counter
        // value.
        dictionary.Add(controlValue.ID, controlValue.IsValid);
        controlValue.PropertyChanged += ValidationObject_PropertyChanged;
      }
    }

    private void CheckEnable(ControlValue control, UIElement element)
    {
      if (control != null && element != null)
      {
        var customRule = control.ValidationRule as Intefaces.IValidationRule;
        if (customRule != null && customRule.EnableChange)
        {
          element.IsEnabledChanged += Control_IsEnabledChanged;
        } 
        else if (control.ValidationRules != null)
        {
          // The rule collection, when there is one, is consulted only when the single
          // ValidationRule is not an IValidationRule with EnableChange.
          foreach (ValidationRule validationRule in control.ValidationRules.Rules)
          {
            var rule = validationRule as Intefaces.IValidationRule;
            if (rule != null)
            {
              if(rule.EnableChange)
              {
                element.IsEnabledChanged += Control_IsEnabledChanged;
              }
            }
          }
        }
      }
    }

    private void ValidationObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      var controlValue = sender as ControlValue;
      if (controlValue == null)
      {
        return;
      }

      if (e.PropertyName != "IsValid")
      {
        return;
      }

      // The indexer overwrites the entry, or adds it if it is missing, and then the whole set is
      // re-evaluated.
      dictionary[controlValue.ID] = controlValue.IsValid;
      IsValid = GetValidation(dictionary);
    }

    private void Control_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      var control = sender as FrameworkElement;
      if (control != null)
      {
        var controlValue = control.DataContext as ControlValue;
        if (controlValue != null)
        {
          if (control.IsEnabled)
          {
            // The entry may already exist, for example when the element was enabled at bind time,
            // so Add is guarded here.
            if (!dictionary.ContainsKey(controlValue.ID))
            {
              dictionary.Add(controlValue.ID, controlValue.IsValid);
            }

            controlValue.PropertyChanged += ValidationObject_PropertyChanged;
          }
          else
          {
            // Removing a missing key does nothing. Once the entry is removed, the disabled
            // control's last value no longer affects IsValid.
            dictionary.Remove(controlValue.ID);
            controlValue.PropertyChanged -= ValidationObject_PropertyChanged;
          }
        }
      }

      IsValid = GetValidation(dictionary);
    }

    /// <summary>
    /// Values are read through ToString and bool.TryParse, so only a stored false fails and values
    /// that are not bools are ignored. Example: {"0": true, "1": false} gives false, and an empty
    /// dictionary gives true.
    /// </summary>
    private static bool GetValidation(IDictionary dictionary)
    {
      if (dictionary != null && dictionary.Count > 0)
      {
        bool value;
        foreach (object key in dictionary.Keys)
        {
          if (dictionary.Contains(key) && bool.TryParse(dictionary[key].ToString(), out value) && !value)
          {
            return false;
          }
        }
      }

      return true;
    }

    #endregion 
    
  }
}
