using System;
using System.IO;
using System.Xml;
using FenraLia.Core.Parcers;
using FenraLia.RuntimeInfo;

namespace FenraLia.Core.Tools.DataFile
{
  /// <summary>
  /// Reads and writes the XML history file of earlier wizard entries.
  /// </summary>
  public class DataFile
  {
    /// <summary>
    /// Creates the file.
    /// </summary>
    /// <param name="fileName">Name of the file.</param>
    /// <returns></returns>
    public static string CreateFile(string fileName)
    {
      // A path naming an existing directory returns null. An existing file is truncated by
      // File.Create. Close releases the handle so later saves can write.
      if (!string.IsNullOrEmpty(fileName) && !Directory.Exists(fileName))
      {
        string directoryName = Path.GetDirectoryName(fileName);
        if ((directoryName != null) && !Directory.Exists(directoryName))
        {
          Directory.CreateDirectory(directoryName);
        }

        // Create the file. 
        File.Create(fileName).Close();
        return fileName;
      }
      return null;
    }

    /// <summary>
    /// Writes the history.
    /// </summary>
    /// <param name="fileName">Name of the file.</param>
    /// <param name="key">The key.</param>
    /// <param name="newValue">The new value.</param>
    /// <returns></returns>
    public static bool WriteHistory(string fileName, string key, string newValue)
    {
      // The file is loaded once to check it and again to edit it.
      if (File.Exists(fileName) && ValidateXmlFile(fileName))
      {
        var doc = new XmlDocument();
        // DTDs and external entities referenced by the file are not fetched.
        doc.XmlResolver = null;
        doc.Load(fileName);

        XmlNodeList foundDataNodes = doc.SelectNodes("//*/Data[@Key='" + key + "']");

        // Only exactly one Data match is extended. Zero or several matches append a new Data
        // section.
        if (foundDataNodes != null && foundDataNodes.Count == 1)
        {
          CreateChild(foundDataNodes[0], Parser.CreateNode(doc, "Value", newValue));
        }
        else
        {
          XmlNode root = doc.DocumentElement;
          if (root != null)
          {
            XmlAttribute attribute = doc.CreateAttribute("Key");
            attribute.Value = key;
            XmlNode newSection = Parser.CreateNode(doc, "Data", attribute, null);
            root.AppendChild(newSection);
            CreateChild(newSection, Parser.CreateNode(doc, "Value", newValue));

            // CreateNode returns null for a null value, which would leave an empty section, so it
            // is removed.
            if (newSection.ChildNodes.Count == 0)
            {
              root.RemoveChild(newSection);
            }
          }
        }
        doc.Save(fileName);
      }
      else
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Creates the child.
    /// </summary>
    /// <param name="parent">The parent.</param>
    /// <param name="newChild">The new child.</param>
    public static void CreateChild(XmlNode parent, XmlNode newChild)
    {
      if (parent != null && newChild != null)
      {
        if (parent.ChildNodes.Count == 0)
        {
          // A first value is always added.
          parent.AppendChild(newChild);
        }
        else
        {
          bool allowAppend = true;

          foreach (XmlNode childNode in parent.ChildNodes)
          {
            // A value is skipped if any existing child already has the same text (case-sensitive).
            // The history thus keeps distinct values in first-entered order.
            allowAppend =
              !((childNode.FirstChild != null && newChild.FirstChild != null) &&
                childNode.FirstChild.Value == newChild.FirstChild.Value);
            if (!allowAppend)
            {
              break;
            }
          }

          if (allowAppend)
          {
            parent.AppendChild(newChild);
          }
        }
      }
    }

    /// <summary>
    /// Validates the XML file, using ms xml manager.
    /// </summary>
    /// <param name="fileName">Name of the file.</param>
    /// <returns></returns>
    public static bool ValidateXmlFile(string fileName)
    {
      // Checks well-formedness only; no schema is applied.
      bool result = true;
      var doc = new XmlDocument();
      doc.XmlResolver = null;
      try
      {
        doc.Load(fileName);
      }
      catch (Exception e)
      {
        RuntimeExceptions.RaiseException(new object(), e);
        result = false;
      }

      return result;
    }

    /// <summary>
    /// Creates the history file.
    /// </summary>
    /// <param name="path">The path.</param>
    public static void CreateHistoryFile(string path)
    {
      // Builds a declaration plus an empty DataHistory root.
      XmlDocument doc = new XmlDocument();

      XmlDeclaration xmldecl = doc.CreateXmlDeclaration("1.0", "utf-8", null);

      //Create new element
      XmlElement root = doc.CreateElement("DataHistory");

      XmlText text = doc.CreateTextNode(string.Empty);
      root.AppendChild(text);
      // DocumentElement is still null here, so the declaration is appended as the first node.
      doc.InsertBefore(xmldecl, doc.DocumentElement);

      //Add the new node to the document.
      doc.AppendChild(root);
      // An existing file at path is truncated before the save.
      CreateFile(path);
      //Save the document to a file.
      if (File.Exists(path))
      {
        doc.Save(path);
      }
    }
  }
}
