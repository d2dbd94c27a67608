using System;
using System.Globalization;
using System.Windows.Data;

namespace FenraLia.Controls
{
  /// <summary>
  /// Lets a check box hold a "1"/"0" flag: ticked unless the flag is "0", and "1" or "0" back.
  /// </summary>
  public class FlagConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      return System.Convert.ToString(value) != "0";
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      return true.Equals(value) ? "1" : "0";
    }
  }
}
