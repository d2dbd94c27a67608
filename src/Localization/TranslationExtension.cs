/*
 * Lets XAML turn on localization for an element through the attached Translate property. When the
 * property becomes true, resources whose keys start with the element's Uid plus a dot are looked
 * up. Each key's second segment names a public property that receives the resource string. The
 * assignments are queued on the Initialized event of the element itself, or of its visual parent
 * for an element that is not a FrameworkElement, and are made by reflection.
 */
using FenraLia.RuntimeInfo;
using FenraLia.Utils;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Media;

namespace FenraLia.Localization
{
  public class TranslationExtension : DependencyObject
  {
    public static DependencyProperty TranslateProperty;

    static TranslationExtension()
    {
      TranslateProperty = DependencyProperty.RegisterAttached(
                  "Translate", typeof(bool), typeof(TranslationExtension),
                  new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None, OnTranslateChanged));
    }

    // Declare a CLR property named Translate.
    public bool Translate
    {
      get { return (bool)GetValue(TranslateProperty); }
      set { SetValue(TranslateProperty, value); }
    }

    // Declare a getter and setter helper
    // methods as defined by XAML.
    // Get/SetTranslate are used by the XAML processor
    public static void SetTranslate(DependencyObject element, bool value)
    {
      element.SetValue(TranslateProperty, value);
    }

    public static bool GetTranslate(DependencyObject element)
    {
      return (bool)element.GetValue(TranslateProperty);
    }

    private static void OnTranslateChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
    {
      bool value;
      // Anything that does not parse as a bool counts as false, which skips translation.
      if (args.NewValue == null || !bool.TryParse(args.NewValue.ToString(), out value))
      {
        value = false;
      }

      SetTranslate(d, value);
      if (value)
      {
        TranslateComponentData(d);
      }
    }

    private static void TranslateComponentData(DependencyObject obj)
    {
      UIElement element = obj as UIElement;
      if (element == null)
      {
        return;
      }

      // An element without a Uid gives the prefix ".", which matches only keys that begin with a
      // dot.
      string uid = element.GetValue(UIElement.UidProperty) + ".";
      Dictionary<string, string> resourcesData = ResourcesUtil.FindResources(x => x.StartsWith(uid));
      if (resourcesData == null)
      {
        return;
      }

      var parent = GetParent(obj);
      if (parent == null)
      {
        return;
      }

      foreach (KeyValuePair<string, string> pair in resourcesData)
      {
        if (string.IsNullOrEmpty(pair.Key) || string.IsNullOrEmpty(pair.Value))
        {
          continue;
        }

        // Example: the key "okButton.Content" yields "Content"; for "a.b.c" only "b" is used and
        // later segments are ignored.
        string property = pair.Key.Contains(".") ? pair.Key.Split(new[] { '.' })[1] : null;
        string value = pair.Value;
        if (!string.IsNullOrEmpty(property) && value != null)
        {
          // The value is set when the parent raises Initialized, not now, and each key adds its
          // own handler.
          parent.Initialized +=
            delegate
            {
              try
              {
                // The lookup ignores case. A missing property leaves propertyInfo null, and a
                // property that cannot take a string makes SetValue throw; both cases are reported
                // through RuntimeExceptions rather than rethrown.
                PropertyInfo propertyInfo = element.GetType().GetProperty(property, BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase | BindingFlags.FlattenHierarchy);
                propertyInfo.SetValue(element, value, null);
              }
              catch (Exception ex)
              {
                RuntimeExceptions.RaiseException(null, ex);
              }
            };
        }
      }
    }

    private static FrameworkElement GetParent(DependencyObject element)
    {
      // A FrameworkElement is treated as its own parent; only other elements fall back to the
      // visual tree.
      return element as FrameworkElement ?? VisualTreeHelper.GetParent(element) as FrameworkElement;
    }
  }
}
