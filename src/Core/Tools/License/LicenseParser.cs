/*
 * Reads license details from an XML license file into a License value, and from that builds a
 * small dictionary of general info. LoadDocument keeps the last loaded path and XmlDocument in
 * static fields. Repeated calls with the same path, compared case-insensitively, reuse the parsed
 * document instead of reading the file again. GetLicenseExt walks the signedlicense, signature and
 * object elements and fills the struct. GeneralInfo calls it and exposes a subset of the fields
 * only while the license has not expired. The cache is static and shared, so setting
 * LicenseFileName changes which path LoadDocument treats as already loaded.
 */
using FenraLia.Core.Parcers;
using FenraLia.RuntimeInfo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace FenraLia.Core.Tools.License
{
  /// <summary>
  /// Parse the license.
  /// </summary>
  public class LicenseParser
  {
    #region Fields

    /// <summary>
    /// The name of the license.
    /// </summary>
    private static string privateLicenseFileName;

    /// <summary>
    /// The XmlDocument that contains license information.
    /// </summary>
    private static XmlDocument _document;

    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets LicenseFileName.
    /// </summary>
    public static string LicenseFileName
    {
      get
      {
        return privateLicenseFileName;
      }

      set
      {
        privateLicenseFileName = value;
      }
    }

    #endregion

    /// <summary>
    /// Gets the license.
    /// </summary>
    /// <param name="path">The path.</param>
    /// <param name="name">The name.</param>
    /// <returns>The license.</returns>
    public static License GetLicenseExt(string path, string name)
    {
      // Every early exit returns this empty License, so callers get null strings and an Expiration
      // of DateTime.MinValue when the document, root, signature or matching object is absent.
      License result = new License();
      LoadDocument(path);

      // _document is null only before any load has happened. For example, a first call with a null
      // path compares equal to the initially null file name, so loading is skipped.
      if (_document == null || string.IsNullOrEmpty(name))
      {
        return result;
      }

      var licenceNode = _document.SelectSingleNode("signedlicense");
      if (licenceNode == null)
      {
        return result;
      }

      // Element names are matched case-insensitively here and for object below, while the root
      // name in the XPath above and the Id attribute value are matched exactly.
      var signatureNodes = Enumerable.Cast<XmlNode>(licenceNode.ChildNodes).FirstOrDefault(node => node.Name.ToLower() == "signature");
      if (signatureNodes == null)
      {
        return result;
      }

      var dataNodes = signatureNodes.ChildNodes;

      var objectNodes = Enumerable.Cast<XmlNode>(dataNodes).Where(node => node != null && node.Name.ToLower() == "object" && node.Attributes["Id"].Value == name);

      // Only the first object whose Id equals name is read, because the break stops at it. Each
      // value is looked up under that object's first child node.
      foreach (XmlNode node in objectNodes)
      {
        result.Version = Parser.GetChildValue("version", node.FirstChild);
        result.Address = Parser.GetChildValue("address", node.FirstChild);
        result.Companyno = Parser.GetChildValue("companyno", node.FirstChild);
        result.Country = Parser.GetChildValue("country", node.FirstChild);
        result.CountryIso = Parser.GetChildValue("countryiso", node.FirstChild);
        result.Expiration = Core.Parcers.Parser.ParseDateTime(Parser.GetChildValue("expiration", node.FirstChild), DateTime.MinValue);
        result.LicenseAgreement = Parser.GetChildValue("licenseagreement", node.FirstChild);
        result.Licensee = Parser.GetChildValue("licensee", node.FirstChild);
        result.Purpose = Parser.GetChildValue("purpose", node.FirstChild);
        result.Reseller = Parser.GetChildValue("reseller", node.FirstChild);
        result.ResellerUrl = Parser.GetChildValue("resellerurl", node.FirstChild);
        result.Urls = Parser.GetChildValue("urls", node.FirstChild);
        break;
      }

      return result;
    }

    /// <summary>
    /// Gets the general info.
    /// </summary>
    /// <param name="path">The path.</param>
    /// <param name="name">The name.</param>
    /// <returns>Key value pairs.</returns>
    public static Dictionary<string, object> GeneralInfo(string path, string name)
    {
      Dictionary<string, object> result = new Dictionary<string, object>();
      License license = LicenseParser.GetLicenseExt(path, "SiteCore.License");
      // A license that was not found keeps the default Expiration of DateTime.MinValue, so this
      // check leaves the result empty in that case. Country, LicenseAgreement, ResellerUrl and
      // Urls are not copied into the dictionary.
      if (license.Expiration > DateTime.Now)
      {
        result = new Dictionary<string, object> 
                 {  { "EXPIRATION DATE", license.Expiration }, 
                    { "VERSION", license.Version },
                    { "ADDRESS", license.Address }, 
                    { "COMPANY", license.Companyno },
                    { "COUNTRY ISO", license.CountryIso }, 
                    { "RESELLER", license.Reseller },
                    { "PURPOSE", license.Purpose }, 
                    { "LICENSEE", license.Licensee }
                  };
      }

      return result;
    }

    #region Auxillaryies

    private static void LoadDocument(string path)
    {
      if (String.Compare(path, privateLicenseFileName, true) == 0)
      {
        return;
      }

      privateLicenseFileName = path;
      _document = new XmlDocument();

      // When loading fails, a warning is raised and the empty XmlDocument stays cached under this
      // path. Later calls with the same path then return an empty License without reading the file
      // again.
      try
      {
        _document.Load(path);
      }
      catch (Exception)
      {
        RuntimeExceptions.RaiseMessage(null, "Warning: invalid license file '" + path + "'");
      }
    }

    #endregion
  }
}
