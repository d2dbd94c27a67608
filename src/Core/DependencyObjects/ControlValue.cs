using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using FenraLia.Core.Validators;

namespace FenraLia.Core.DependencyObjects
{
  /// <summary>
  /// The value of one input control, held as the control's DataContext: the key it is stored under
  /// in RuntimeParameters, the rules it must pass and how it is pre-filled.
  /// </summary>
  public class ControlValue : DependencyObject, INotifyPropertyChanged
  {
    public static readonly DependencyProperty KeyProperty =
      DependencyProperty.Register("Key", typeof(string), typeof(ControlValue));

    public static readonly DependencyProperty ValueProperty =
      DependencyProperty.Register("Value", typeof(object), typeof(ControlValue), new PropertyMetadata(null, OnValueChanged));

    public static readonly DependencyProperty DescriptionProperty =
      DependencyProperty.Register("Description", typeof(string), typeof(ControlValue));

    public static readonly DependencyProperty IsCommandLineParameterProperty =
      DependencyProperty.Register("IsCommandLineParameter", typeof(bool), typeof(ControlValue), new PropertyMetadata(false));

    public static readonly DependencyProperty SaveHistoryProperty =
      DependencyProperty.RegisterAttached("SaveHistory", typeof(bool), typeof(ControlValue), new PropertyMetadata(false));

    private ValidationRuleCollection validationRules = new ValidationRuleCollection();
    private string viewPropertyCondition = string.Empty;

    public event PropertyChangedEventHandler PropertyChanged;

    public string Key
    {
      get { return (string)this.GetValue(KeyProperty); }
      set { this.SetValue(KeyProperty, value); }
    }

    public object Value
    {
      get { return this.GetValue(ValueProperty); }
      set { this.SetValue(ValueProperty, value); }
    }

    /// <summary>
    /// A resource key, such as SC_INSTANCENAME_DescriptionText, naming the value on the summary.
    /// </summary>
    public string Description
    {
      get { return (string)this.GetValue(DescriptionProperty); }
      set { this.SetValue(DescriptionProperty, value); }
    }

    public bool IsCommandLineParameter
    {
      get { return (bool)this.GetValue(IsCommandLineParameterProperty); }
      set { this.SetValue(IsCommandLineParameterProperty, value); }
    }

    public static bool GetSaveHistory(DependencyObject element)
    {
      return (bool)element.GetValue(SaveHistoryProperty);
    }

    public static void SetSaveHistory(DependencyObject element, bool value)
    {
      element.SetValue(SaveHistoryProperty, value);
    }

    public ValidationRule ValidationRule { get; set; }

    public ValidationRuleCollection ValidationRules
    {
      get { return this.validationRules; }
      set { this.validationRules = value ?? new ValidationRuleCollection(); }
    }

    public string ID { get; set; }

    public Visibility ControlVisibility { get; set; } = Visibility.Visible;

    public string ViewPropertyCondition
    {
      get { return this.viewPropertyCondition; }
      set { this.viewPropertyCondition = value ?? string.Empty; }
    }

    /// <summary>
    /// A changing value is dropped when the user goes back from its page.
    /// </summary>
    public bool Changing { get; set; }

    /// <summary>
    /// Refills the value from RuntimeParameters when its page loads again.
    /// </summary>
    public bool AutoCompleteValue { get; set; }

    /// <summary>
    /// The key of a parameter that fills the value; each '*' in the value stands for it.
    /// </summary>
    public string GetValueFrom { get; set; }

    public bool IsValid
    {
      get
      {
        return (this.ValidationRule == null || this.ValidationRule.Validate(this.Value, CultureInfo.CurrentCulture).IsValid)
               && this.ValidationRules.Validate(this.Value);
      }
    }

    private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var controlValue = (ControlValue)d;
      if (controlValue.PropertyChanged != null)
      {
        controlValue.PropertyChanged(controlValue, new PropertyChangedEventArgs("IsValid"));
      }
    }
  }
}
