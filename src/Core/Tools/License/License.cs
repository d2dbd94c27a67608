using System;

namespace FenraLia.Core.Tools.License
{
  /// <summary>
  /// Represents a license.
  /// </summary>
  public struct License
  {
    /// <summary>
    /// Gets or sets the id of the license.
    /// </summary>
    public string Id { get; set; }

    /// <summary>
    /// Gets or sets the expiration date of the license.
    /// </summary>
    public DateTime Expiration { get; set; }

    /// <summary>
    /// Gets or sets the version of the license.
    /// </summary>
    public string Version { get; set; }

    /// <summary>
    /// Gets or sets the urls.
    /// </summary>
    public string Urls { get; set; }

    /// <summary>
    /// Gets or sets the name of the licensee.
    /// </summary>
    public string Licensee { get; set; }

    /// <summary>
    /// Gets or sets the company no.
    /// </summary>
    public string Companyno { get; set; }

    /// <summary>
    /// Gets or sets the purpose of the license.
    /// </summary>
    public string Purpose { get; set; }

    /// <summary>
    /// Gets or sets the address of the licensee.
    /// </summary>
    public string Address { get; set; }

    /// <summary>
    /// Gets or sets the country iso.
    /// </summary>
    public string CountryIso { get; set; }

    /// <summary>
    /// Gets or sets the country of the licensee.
    /// </summary>
    public string Country { get; set; }

    /// <summary>
    /// Gets or sets the reseller.
    /// </summary>
    public string Reseller { get; set; }

    /// <summary>
    /// Gets or sets the resellerurl.
    /// </summary>
    public string ResellerUrl { get; set; }

    /// <summary>
    /// Gets or sets the license agreement.
    /// </summary>
    public string LicenseAgreement { get; set; }
  }
}
