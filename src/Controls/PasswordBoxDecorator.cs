using System;
using System.Windows.Controls;
using FenraLia.Core.DependencyObjects;

namespace FenraLia.Controls
{
  /// <summary>
  /// Holds a PasswordBox, whose password can't be bound, and keeps it in step with a ControlValue:
  /// the one in Tag when given, which then becomes the DataContext, else the DataContext.
  /// </summary>
  public class PasswordBoxDecorator : Decorator
  {
    protected override void OnInitialized(EventArgs e)
    {
      base.OnInitialized(e);
      if (this.Tag is ControlValue)
      {
        this.DataContext = this.Tag;
      }

      var passwordBox = this.Child as PasswordBox;
      var controlValue = this.DataContext as ControlValue;
      if (passwordBox == null || controlValue == null)
      {
        return;
      }

      // A value already there, or filled in when the page loads, is put into the box.
      Action showValue = () =>
      {
        string password = controlValue.Value as string ?? string.Empty;
        if (passwordBox.Password != password)
        {
          passwordBox.Password = password;
        }
      };
      showValue();
      controlValue.PropertyChanged += (sender, args) => showValue();
      passwordBox.PasswordChanged += (sender, args) => controlValue.Value = passwordBox.Password;
    }
  }
}
