using System;
using System.Windows;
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
    public PasswordBoxDecorator()
    {
      this.Loaded += this.OnLoaded;
    }

    private ControlValue ControlValue
    {
      get { return this.DataContext as ControlValue; }
    }

    protected override void OnInitialized(EventArgs e)
    {
      base.OnInitialized(e);
      if (this.Tag is ControlValue)
      {
        this.DataContext = this.Tag;
      }

      var passwordBox = this.Child as PasswordBox;
      if (passwordBox != null)
      {
        passwordBox.PasswordChanged += this.PasswordBox_PasswordChanged;
      }
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
      var passwordBox = this.Child as PasswordBox;
      if (passwordBox != null && this.ControlValue != null && this.ControlValue.Value != null)
      {
        passwordBox.Password = this.ControlValue.Value.ToString();
      }
    }

    private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
    {
      if (this.ControlValue != null)
      {
        this.ControlValue.Value = ((PasswordBox)sender).Password;
      }
    }
  }
}
