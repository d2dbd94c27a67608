using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml;
using FenraLia.RuntimeInfo;

namespace FenraLia.Core.Parcers
{
  /// <summary>
  /// Static helpers that mostly return a default value instead of throwing. Caught exceptions are
  /// passed to RuntimeExceptions.RaiseException and not rethrown here.
  /// </summary>
  public static class Parser
  {
    /// <summary>
    /// Creates the instance. Retuns an instance of the class specified
    /// by its type name from the specified assembly.
    /// </summary>
    /// <param name="assemblyName">Assembly name of the type</param>
    /// <param name="fullTypeName">Fully qualified name of the type</param>
    /// <returns></returns>
    public static object CreateInstance(string assemblyName, string fullTypeName)
    {
      try
      {
        // Assembly.Load takes an assembly name, not a file path. CreateInstance then returns null
        // when the type is not found, and it uses the parameterless constructor.
        var assembly = Assembly.Load(assemblyName);
        return assembly.CreateInstance(fullTypeName);
      }
      catch (Exception ex)
      {
        RuntimeExceptions.RaiseException(null, ex);
      }

      // Reached only after a load or create failure has been reported.
      return null;
    }

    /// <summary>
    /// Checks if an XML node has a specified attribute.
    /// </summary>
    /// <param name="node">The node.</param>
    /// <param name="attribute">The attribute</param>
    /// <returns>
    /// 	<c>true</c> if the specified XML node has attribute; otherwise, <c>false</c>.
    /// </returns>
    public static bool HasAttribute(XmlNode node, string attribute)
    {
      if (node != null && !string.IsNullOrEmpty(attribute))
      {
        // Only elements carry attributes, so text, comment and document nodes give false.
        XmlElement element = node as XmlElement;

        if (element != null)
        {
          return element.HasAttribute(attribute);
        }
      }

      return false;
    }

    /// <summary>
    /// Checks if an XML node has a specified attribute.
    /// </summary>
    /// <param name="node">The node.</param>
    /// <param name="attribute">The attribute.</param>
    /// <param name="value"></param>
    /// <returns>
    /// 	<c>true</c> if the specified node has attribute; otherwise, <c>false</c>.
    /// </returns>
    public static bool HasAttribute(XmlNode node, string attribute, string value)
    {
      if (node != null && !string.IsNullOrEmpty(attribute) && value != null)
      {
        XmlElement element = node as XmlElement;

        if ((element != null) && element.HasAttribute(attribute))
        {
          // Case-insensitive compare using current-culture lowering, so "True" matches "true".
          return (element.Attributes[attribute].Value.ToLower() == value.ToLower());
        }
      }

      return false;
    }


    /// <summary>
    /// Checks if an XML node has all specified attributes.
    /// </summary>
    /// <param name="node">The XML node.</param>
    /// <param name="attributes">It will contains lists of attributes names checked for existance.</param>
    /// <returns>
    /// 	<c>true</c> if all attributes exist in the XML node; otherwise, <c>false</c>.
    /// </returns>
    public static bool HasAttributes(XmlNode node, params string[] attributes)
    {
      // An empty or null list gives false, not true. Null or empty names inside the list are
      // skipped, so { "", "a" } only requires "a".
      if (node != null && attributes != null && attributes.Length > 0)
      {
        var element = node as XmlElement;

        if (element != null)
          return attributes.All(attr => (string.IsNullOrEmpty(attr) || element.HasAttribute(attr)));
      }

      return false;
    }

    public static bool HasChildNode(XmlElement node, string childNodeName)
    {
      // node must not be null. The name is appended to an XPath step, so only direct children
      // match.
      return (node.HasChildNodes && node.SelectSingleNode("./" + childNodeName) != null);
    }

    /// <summary>
    /// Creates an XMLNode from the name and value
    /// </summary>
    /// <param name="doc">The document.</param>
    /// <param name="name">The name.</param>
    /// <param name="value">The value.</param>
    /// <returns></returns>
    public static XmlNode CreateNode(XmlDocument doc, string name, string value)
    {
      // value must be non-null; an empty string yields an element with an empty text node.
      if (doc != null && !String.IsNullOrEmpty(name) && (value != null))
      {
        XmlNode node = doc.CreateNode(XmlNodeType.Element, name, null);
        XmlText newValue = doc.CreateTextNode(value);

        node.AppendChild(newValue);

        return node;
      }

      return null;
    }

    /// <summary>
    /// Creates an XmlNode from the name, attribute and value
    /// </summary>
    /// <param name="doc">The document.</param>
    /// <param name="name">The name.</param>
    /// <param name="attribute">The attribute.</param>
    /// <param name="value">The value.</param>
    /// <returns></returns>
    public static XmlNode CreateNode(XmlDocument doc, string name, XmlAttribute attribute, string value)
    {
      // The attribute must be created by doc. A null value gives an element holding only the
      // attribute.
      if (doc != null && !String.IsNullOrEmpty(name) && attribute != null)
      {
        XmlNode node = doc.CreateNode(XmlNodeType.Element, name, null);
        
        if (node.Attributes != null)
        {
          node.Attributes.Append(attribute);
        }

        if (value != null)
        {
          XmlText newValue = doc.CreateTextNode(value);

          node.AppendChild(newValue);
        }
        return node;
      }

      return null;
    }


    /// <summary>
    /// Gets the child value by name.
    /// </summary>
    /// <param name="name">The name.</param>
    /// <param name="node">The node.</param>
    /// <returns></returns>
    public static string GetChildValue(string name, XmlNode node)
    {
      XmlNode child = GetChildNode(name, node);

      // A missing child and an empty child both give an empty string.
      return child != null ? child.InnerText : string.Empty;
    }
    /// <summary>
    /// Parses the date time.
    /// </summary>
    /// <param name="value">The value.</param>
    /// <param name="defaultValue">The default value.</param>
    /// <returns>Returns the specified Date as a <see cref="DateTime"/>. If the string
    /// is null, empty or not a valid value the default value is returned.</returns>
    public static DateTime ParseDateTime(string value, DateTime defaultValue)
    {
      return ParseDateTime(value, defaultValue, CultureInfo.CurrentCulture);
    }

    /// <summary>
    /// Parses the date time. Accepts the keywords today, now, tomorrow and
    /// yesterday, an iso date in the format YYYYMMDDThhmmss or a date
    /// in the format of the specified culture.
    /// </summary>
    /// <param name="value">The value.</param>
    /// <param name="defaultValue">The default value.</param>
    /// <param name="info">The info.</param>
    /// <returns> Returns the specified Date as a <see cref="DateTime"/>. If the string
    /// is null, empty or not a valid value the default value is returned.</returns>
    public static DateTime ParseDateTime(string value, DateTime defaultValue, CultureInfo info) 
    {
      if (!String.IsNullOrEmpty(value))
      {
        try {
          // Keywords match in any case under the given culture.
          var sValue = value.ToLower(info);
          switch (sValue)
          {
            case "today" :
            case "now":
              // "today" returns the current time, not midnight.
              return DateTime.Now;
            case "tomorrow":
              return DateTime.Now.Add(TimeSpan.FromDays(1.0));
            case "yesterday":
              return DateTime.Now.Subtract(TimeSpan.FromDays(1.0));
          }
          // DateTime.MinValue acts as the not-parsed marker, so an ISO result equal to MinValue
          // falls through to culture parsing.
          DateTime isoParsed = IsoDateToDateTime(value, DateTime.MinValue);

          if (isoParsed > DateTime.MinValue)
          {
            return isoParsed;
          }
          DateTime result;

          // Culture-specific parsing is tried last; failure returns defaultValue.
          return (DateTime.TryParse(value, info, DateTimeStyles.None, out result)) ? result : defaultValue;
        }
        catch (Exception e)
        {
          RuntimeExceptions.RaiseException(new object(),e);
        }
      }

      return defaultValue;
    }

    /// <summary>
    /// Converts IsoDate In date time. The iso date
    /// must be et the format YYYYMMDDThhmmss
    /// </summary>
    /// <param name="isoDate">The value.</param>
    /// <param name="defaultValue">The default value.</param>
    /// <returns> Returns the specified Iso Date as a <see cref="DateTime"/>. If the string
    /// is null, empty or not a valid value the default value is returned.</returns>
    public static DateTime IsoDateToDateTime(string isoDate, DateTime defaultValue)
    {
      if (isoDate != null)
      {
        try
        {
          // A ':' at index 15 means the text after it is a tick count, and the first 15 characters
          // are ignored. For example, "xxxxxxxxxxxxxxx:12345" becomes new DateTime(12345).
          if (isoDate.Length > 15 && isoDate[15] == ':')
          {
            string value = isoDate.Substring(16);

            if (value.Length > 0)
            {
              // Non-numeric ticks become 0, which is DateTime.MinValue, so ParseDateTime treats it
              // as not parsed.
              return new DateTime(Parser.GetLong(value, 0L));
            }
          }

          int[] isoDateParts = GetIsoDateParts(isoDate);

          if (isoDateParts == null)
          {
            return defaultValue;
          }

          if (isoDateParts.Length >= 6)
          {
            // GetIsoDateParts always returns six entries, so this branch handles every accepted
            // string. A date-only input gets a zero time. An out-of-range part such as month 0
            // throws here and is caught below.
            return new DateTime(isoDateParts[0], isoDateParts[1], isoDateParts[2], isoDateParts[3], isoDateParts[4] , isoDateParts[5] );
          }
          if (isoDateParts.Length < 3)
          {
            return defaultValue;
          }
          return new DateTime(isoDateParts[0], isoDateParts[1], isoDateParts[2]);
        }
        catch (Exception e)
        {
          RuntimeExceptions.RaiseException(new object(),e);
        }
      }

      return defaultValue;
    }
    /// <summary>
    /// Parses the long.
    /// </summary>
    /// <param name="obj">The obj.</param>
    /// <param name="defaultValue">The default value.</param>
    /// <returns>Returns a long</returns>
    public static long GetLong(object obj,  long defaultValue)
    {
      if (obj != null)
      {
        try
        {
          // Values that Convert.ToInt64 cannot handle, such as "abc", are reported and
          // defaultValue is returned.
          return Convert.ToInt64(obj);
        }
        catch (Exception e)
        {
          RuntimeExceptions.RaiseException(new object(),e);
        }
      }
      return defaultValue;
    }

    private static int[] GetIsoDateParts(string isoDate)
    {
      // Only YYYYMMDD (8 chars) and YYYYMMDDThhmmss (15 chars) are accepted; any other length
      // returns null.
      if ((isoDate.Length != 8) && (isoDate.Length != 15))
      {
        return null;
      }
      var result = new int[6];

      result[0] = GetInt(isoDate.Substring(0, 4), 0);
      result[1] = GetInt(isoDate.Substring(4, 2), 0);
      result[2] = GetInt(isoDate.Substring(6, 2), 0);
      // A 15-char string without 'T' at index 8 keeps the time at zero.
      if ((isoDate.Length > 8) && (isoDate[8] == 'T'))
      {
        result[3] = GetInt(isoDate.Substring(9, 2), 0);
        result[4] = GetInt(isoDate.Substring(11, 2), 0);
        result[5] = GetInt(isoDate.Substring(13, 2), 0);
      }
      return result;
    }

    public static int GetInt(string value, int defaultValue)
    {
      int result;

      // Culture-aware int.TryParse; empty or non-numeric text yields defaultValue, and the callers
      // above pass 0.
      return ((!String.IsNullOrEmpty(value)) && (int.TryParse(value, out result))) ? result : defaultValue;
    }

    public static XmlNode GetChildNode(string name, XmlNode node)
    {
      if (node != null)
      {
        if (node is XmlDocument)
        {
          // A document is searched through its root element, so the root's children are scanned,
          // not the root itself.
          node = ((XmlDocument)node).DocumentElement;
        }

        if (node != null)
        {
          int count = node.ChildNodes.Count;

          for (int i = 0; i < count; i++)
          {
            // Exact, case-sensitive Name match (prefix included); the first match wins.
            if (node.ChildNodes[i].Name == name)
            {
              return node.ChildNodes[i];
            }
          }
        }
      }

      return null;
    }


  }
}
