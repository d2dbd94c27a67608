/*
 * Small helpers for dictionaries, lists, arrays and resource sets. They cover null-or-empty
 * checks, filtering entries by key, flattening a ResourceSet into string pairs, and a prefix
 * search over a list of strings.
 */
using System;
using System.Collections.Generic;
using System.Resources;

namespace FenraLia.Extensions
{
  public static class ExtensionMethods
  {
    #region Dictionary

    #region Find All Keys

    public static Dictionary<string, string> FindAllKeys(this Dictionary<string, string> dictionary, Predicate<string> predicate)
    {
      var result = new Dictionary<string, string>();

      foreach(KeyValuePair<string, string> keyValuePair in dictionary)
      {
        // Empty keys are skipped before the predicate is called. Matching entries go into a new
        // dictionary, and the source is left unchanged.
        if(!string.IsNullOrEmpty(keyValuePair.Key) && predicate(keyValuePair.Key))
        {
          result.Add(keyValuePair.Key, keyValuePair.Value);
        }
      }

      return result;
    }

    #endregion

    public static bool IsNotNullOrEmpty<T, G>(this Dictionary<T, G> dict)
    {
      return dict != null && dict.Count != 0;
    }

    #endregion

    #region List

    public static bool IsNotNullOrEmpty<T>(this List<T> list)
    {
      return list != null && list.Count != 0;
    }

    #endregion

    #region Array

    public static bool IsNotNullOrEmpty<T>(this T[] list)
    {
      return list != null && list.Length != 0;
    }

    #endregion

    public static Dictionary<string, string> ToDictionary(this ResourceSet resourceSet)
    {
      if(resourceSet == null)
      {
        return null;
      }

      var resources = new Dictionary<string, string>();
      var enumerator = resourceSet.GetEnumerator();

      // Reset places the enumerator before the first entry, and both keys and values are converted
      // with ToString.
      enumerator.Reset();
      while(enumerator.MoveNext())
      {
        resources.Add(enumerator.Key.ToString(), enumerator.Value.ToString());
      }

      return resources;
    }

    public static bool ContainsString(this List<string> list, string value)
    {
      // This is a prefix match, not equality: for a list holding "SC_FULL" and the value "SC_" it
      // returns true, and an empty value matches any element.
      return list.FindAll(x => x.StartsWith(value)).IsNotNullOrEmpty();
    }
  }
}
