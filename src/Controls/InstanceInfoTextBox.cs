using System.Linq;
using System.Windows;
using System.Windows.Controls;
using FenraLia.Utils;

namespace FenraLia.Controls
{
  /// <summary>
  /// A read-only text box that shows the registry details of the instance named InstanceName, one
  /// "label value" line each.
  /// </summary>
  public class InstanceInfoTextBox : TextBox
  {
    public static readonly DependencyProperty InstanceNameProperty =
      DependencyProperty.Register("InstanceName", typeof(string), typeof(InstanceInfoTextBox), new PropertyMetadata(null, OnInstanceNameChanged));

    public InstanceInfoTextBox()
    {
      this.IsReadOnly = true;
    }

    public string InstanceName
    {
      get { return (string)this.GetValue(InstanceNameProperty); }
      set { this.SetValue(InstanceNameProperty, value); }
    }

    private static void OnInstanceNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var info = SitecoreInstances.GetInstanceInfo(e.NewValue as string);
      ((InstanceInfoTextBox)d).Text = string.Join("\n", info.Select(pair => string.Concat(pair.Key, pair.Value)));
    }
  }
}
