/*
 * Moves values both ways between ControlValue objects and runtime parameters. SaveControlValue
 * stores each keyed ControlValue as a runtime parameter and may append its value to the history
 * file. FillInfo fills ControlValue objects from runtime parameters, either by their own key or by
 * a named source parameter.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using FenraLia.Core.DependencyObjects;
using FenraLia.Core.Parcers;
using FenraLia.Core.Tools.DataFile;
using FenraLia.RuntimeInfo;


namespace FenraLia.Core.Tools.ControlTool
{
  public class DataContextReader
  {
    /// <summary>
    /// Saves the control values to runtime parameters.
    /// </summary>
    /// <param name="list">The list.</param>
    public static void SaveControlValue(List<ControlValue> list)
    {
      if (list == null)
      {
        return;
      }

      foreach (ControlValue control in list)
      {
        object propertyValue = control.GetValue(ControlValue.ValueProperty);
        string key = control.GetValue(ControlValue.KeyProperty) as string;

        // Values without a key can't be stored under a name, so they are skipped.
        if (string.IsNullOrEmpty(key))
        {
          continue;
        }

        // The condition holds ';'-separated "name=a|b" and "name!=a|b" tests against runtime
        // parameters; when it fails, an empty description is stored.
        bool visible = ViewConditionsParser.GetConditionResult(control.ViewPropertyCondition);
        string description = visible ? control.GetValue(ControlValue.DescriptionProperty) as string : string.Empty;
        var isCommandLine = (bool)control.GetValue(ControlValue.IsCommandLineParameterProperty);

        RuntimeParameters.AddParameter(new RuntimeParameter(key, propertyValue, description, isCommandLine));

        // An empty value, such as a field not filled yet, is not written to the history.
        if (ControlValue.GetSaveHistory(control) && !string.IsNullOrEmpty(propertyValue as string))
        {
          // WriteHistory adds a Value under the Data element for this key unless that value is
          // already there; it returns false without writing if the file is missing or isn't valid
          // XML, and that result is ignored here.
          DataFile.DataFile.WriteHistory(RuntimeParameters.HistoryFile, key, propertyValue.ToString());
        }
      }
    }

    /// <summary>
    /// Fills the info in input controls.
    /// </summary>
    /// <param name="inputControls">The input controls.</param>
    public static void FillInfo(List<object> inputControls)
    {
      if (inputControls == null)
      {
        return;
      }

      // Unlike GetControlValues, there is no enabled or visibility filter, so hidden and disabled
      // controls are filled too.
      var propertyContexts = inputControls
                                  .Select(obj => new
                                  {
                                    obj,
                                    element = obj as FrameworkElement
                                  })
                                  .Select(a => (a.element != null)
                                                 ? a.element.DataContext as ControlValue
                                                 : a.obj as ControlValue)
                                  .Where(controlValue => (controlValue != null));

      foreach (ControlValue controlValue in propertyContexts)
      {
        if (!string.IsNullOrEmpty(controlValue.Key))
        {
          RuntimeParameter runtimeParameter = RuntimeParameters.GetParameter(controlValue.Key);

          // A parameter found under the control's own key wins when AutoCompleteValue is set, and
          // GetValueFrom is then not used.
          if ((runtimeParameter != null) && controlValue.AutoCompleteValue)
          {
              controlValue.Value = runtimeParameter.Value;
              continue;
          }
        }

        if (string.IsNullOrEmpty(controlValue.GetValueFrom))
        {
          continue;
        }

        RuntimeParameter resourceParameter = RuntimeParameters.GetParameter(controlValue.GetValueFrom);

        if (resourceParameter == null)
        {
          continue;
        }

        string value = controlValue.Value as string;
        // A '*' in a string value is a placeholder: "C:\Sites\*\logs" with a source value of
        // "Main" gives "C:\Sites\Main\logs". Without '*', the source value replaces the whole
        // value.
        controlValue.Value = ((value != null) && (value.IndexOf("*") > -1))
                              ? value.Replace("*", resourceParameter.Value as string)
                              : resourceParameter.Value;
      }
    }
  }
}
