/*
 * Walks a WPF element tree by reflection and flattens it into a list, parent before children and
 * siblings in collection order. Each reached object is added, but the contents of a Hidden one are
 * skipped. The other methods filter such a list: one for ControlValue objects, one for resource
 * values, one for data contexts. GetPageControlsAndResources appends a page's resource values
 * after its scanned content.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using FenraLia.Core.DependencyObjects;

namespace FenraLia.Core.Tools.ControlTool
{
  public class ControlParser
  {
    /// <summary>
    /// Scans the  content.
    /// </summary>
    /// <param name="control">The control.</param>
    /// <param name="controls">The controls.</param>
    private static void ScanContent(object control, ref List<object> controls)
    {
      // A null Content or Child ends the recursion without adding anything to the list.
      if (control != null)
      {
        // The object is added before the visibility test, so a hidden element still appears in the
        // list; only its descendants are left out.
        controls.Add(control);

        var controlType = control.GetType();
        PropertyInfo visibilityProperty = controlType.GetProperty("Visibility");

        // Do not scan content of panel which can be hide.
        if ((visibilityProperty != null) &&
            (((Visibility)System.Enum.Parse(typeof(Visibility), visibilityProperty.GetValue(control, null).ToString())) ==
             Visibility.Hidden))
        {
          return;
        }

        PropertyInfo childrenProperty = controlType.GetProperty("Children");
        PropertyInfo contentProperty = controlType.GetProperty("Content");
        PropertyInfo childProperty = controlType.GetProperty("Child");

        // Children is tried first, then Content, then Child, so an object exposing more than one
        // is followed only through the first one found.
        if (childrenProperty != null)
        {
          if (childrenProperty.GetValue(control, null) is UIElementCollection content)
          {
            foreach (UIElement child in content)
            {
              ScanContent(child, ref controls);
            }
          }
        }
        else if (contentProperty != null)
        {
          object value = contentProperty.GetValue(control, null);

          // Text content is not an element, so a string is neither recursed into nor added to the
          // list.
          if (!(value is string))
          {
            ScanContent(value, ref controls);
          }
        }
        else if (childProperty != null)
        {
          object value = childProperty.GetValue(control, null);

          if (!(value is string))
          {
            ScanContent(value, ref controls);
          }
        }
      }
    }

    /// <summary>
    /// Gets the controls.
    /// </summary>
    /// <param name="control">The control.</param>
    /// <returns></returns>
    public static List<object> GetContent(object control)
    {
      var controls = new List<object>();
      // Example: a Grid holding a Label with text "Name" and a TextBox gives [Grid, Label,
      // TextBox]; the label text is left out.
      ScanContent(control, ref controls);
      return controls;
    }

    /// <summary>
    /// Gets the values of controls.
    /// </summary>
    /// <param name="controls">The controls from which to get values.</param>
    /// <returns>Returns the result.</returns>
    public static List<ControlValue> GetControlValues(List<object> controls)
    {
      var values = new List<ControlValue>();

      if (controls != null)
      {
        // For an enabled, Visible FrameworkElement the ControlValue is taken from its DataContext;
        // otherwise the object itself is tried as a ControlValue.
        values.AddRange(controls
                            .Select(obj => new
                            {
                              obj,
                              element = obj as FrameworkElement
                            })
                            .Select(a => (a.element != null) && a.element.IsEnabled && (a.element.Visibility == Visibility.Visible)
                                           ? a.element.DataContext as ControlValue
                                           : a.obj as ControlValue)
                            .Where(controlValue => (controlValue != null) && (controlValue.ControlVisibility == Visibility.Visible)));
      }
      return values;
    }
   
    /// <summary>
    /// Gets the resources.
    /// </summary>
    /// <param name="sourceControl">The source control.</param>
    /// <returns></returns>
    public static List<object> GetResources(object sourceControl)
    {
      var controls = new List<object>();
      // Resources come from every scanned element, including hidden ones, because those are still
      // in the list.
      ScanContent(sourceControl, ref controls);
      return GetResources(controls);
    }

    /// <summary>
    /// Gets the resources.
    /// </summary>
    /// <param name="controls">The controls.</param>
    /// <returns></returns>
    public static List<object> GetResources(List<object> controls)
    {
      var resources = new List<object>();

      if ((controls != null) && (controls.Count > 0))
      {
        foreach (
          FrameworkElement frameworkElement in
            controls.Select(element => element as FrameworkElement)
              .Where(frameworkElement => (frameworkElement != null) && (frameworkElement.Resources != null)))
        {
          // The values are collected, not the keys, one per key in the order the dictionary lists
          // them.
          resources.AddRange(frameworkElement.Resources.Keys.Cast<object>().Select(key => frameworkElement.Resources[key]));
        }
      }

      return resources;
    }

    /// <summary>
    /// Gets the data context.
    /// </summary>
    /// <param name="controls">The controls.</param>
    /// <returns></returns>
    public static List<object> GetDataContext(List<object> controls)
    {
      var contexts = new List<object>();

      if (controls != null)
      {
        // Since child elements inherit DataContext in WPF, one context object may appear once per
        // element that shares it.
        contexts.AddRange(controls
                              .Select(obj => obj as FrameworkElement)
                              .Where(element => (element != null) && element.DataContext != null)
                              .Select(element => element.DataContext));
      }

      return contexts;
    }

    /// <summary>
    /// Gets the page controls and resources.
    /// </summary>
    /// <param name="page">The page.</param>
    /// <returns>Returns controls and resources on the indicated page.</returns>
    public static List<object> GetPageControlsAndResources(FrameworkElement page)
    {
      var controls = new List<object>();

      // The page is scanned twice, once here and once inside GetResources; content comes first in
      // the result, then resource values.
      controls.AddRange(GetContent(page));
      controls.AddRange(GetResources(page));

      return controls;
    }
  }
}
