using System;
using System.Linq;
using FenraLia.RuntimeInfo;

namespace FenraLia.Core.Parcers
{
  /// <summary>
  /// Evaluates field visibility conditions against runtime parameters.
  /// </summary>
  public class ViewConditionsParser
  {
    /// <summary>
    /// Gets the condition result.
    /// </summary>
    /// <param name="condition">The condition.</param>
    /// <returns>If all conditions exist in control enviroment returns true.</returns>
    public static bool GetConditionResult(string condition)
    {
      // The format is "name=v1|v2;name!=v3". Every segment must hold. condition must not be null.
      // An empty string, or segments with no single separator, count as true.
      string[] conditions = condition.Split(new[] { ';' });

      foreach (string singleCondition in conditions)
      {
        // check not contains condition
        string[] parameters = singleCondition.Split(new string[] { "!=" }, StringSplitOptions.None);

        // "!=" is checked first, because splitting on '=' would also split "a!=b".
        if (parameters.Length == 2)
        {
          if (ContainsTableValue(parameters))
            return false;
        }
        else
        {
          //check contains condition
          parameters = singleCondition.Split(new[] { '=' });
          // A value that itself contains '=' yields more than two parts and the segment is
          // ignored.
          if (parameters.Length == 2)
          {
            if (!ContainsTableValue(parameters))
              return false;
          }
        }
      }
      return true;
    }

    /// <summary>
    /// Returns a value indicating whether the value in condition exist in the viewModel
    /// </summary>
    /// <param name="parameters">Property conditions.</param>
    /// <returns>
    ///   <c>true</c> If all conditions exist in control enviroment; otherwise, <c>false</c>.
    /// </returns>
    private static bool ContainsTableValue(string[] parameters)
    {
      string parameterName = parameters[0];
      string currentValue = RuntimeParameters.GetStringParameter(parameterName);

      // An unset or empty parameter never matches, so "!=" segments pass and "=" segments fail.
      if (!String.IsNullOrEmpty(currentValue))
      {
        string[] values = parameters[1].Split(new[] { '|' });
        // Exact, case-sensitive match with no trimming.
        return values.Contains(currentValue);
      }

      return false;
    }    
  }
}
