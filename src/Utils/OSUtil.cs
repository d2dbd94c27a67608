using System;
using System.Runtime.InteropServices;

namespace FenraLia.Utils
{
  /// <summary>
  /// Operating System Utility.
  /// </summary>
  public class OSUtil
  {
    #region Win API

    /// <summary>The get version function.</summary>
    /// <param name="osvi">The osvi.</param>
    /// <returns>The <see cref="bool" />.</returns>
    [DllImport("kernel32.dll", EntryPoint = "GetVersionEx")]
    public static extern bool GetVersionAdv([In, Out] OSVersionInfo osvi);

    /// <summary>The get version ex.</summary>
    /// <param name="osvi">The osvi.</param>
    /// <returns>The <see cref="bool" />.</returns>
    [DllImport("kernel32.dll")]
    public static extern bool GetVersionEx([In, Out] OSVersionInfoEx osvi);

    /// <summary>The get product info.</summary>
    /// <param name="OSMajorVersion">The OS major version.</param>
    /// <param name="OSMinorVersion">The OS minor version.</param>
    /// <param name="SPMajorVersion">The SP major version.</param>
    /// <param name="SPMinorVersion">The SP minor version.</param>
    /// <param name="productType">The product type.</param>
    /// <returns>The <see cref="bool" />.</returns>
    [DllImport("kernel32.dll")]
    public static extern bool GetProductInfo(
      int OSMajorVersion,
      int OSMinorVersion,
      int SPMajorVersion,
      int SPMinorVersion,
      out int productType);

    #endregion

    #region Win Vista and later

    /// <summary>
    /// The is home premium.
    /// </summary>
    /// <returns>the <see cref="bool" /></returns>
    public static bool IsHomePremium()
    {
      // GetProductInfo exists only from Windows Vista (major version 6) on, so earlier systems
      // return false before it is called.
      if (Environment.OSVersion.Version.Major < 6)
      {
        return false;
      }

      int productType;
      // The service pack numbers passed here are the high and low 16 bits of the version's
      // revision.
      GetProductInfo(
        Environment.OSVersion.Version.Major,
        Environment.OSVersion.Version.Minor,
        Environment.OSVersion.Version.MajorRevision,
        Environment.OSVersion.Version.MinorRevision,
        out productType);

      // Product type codes as reported by GetProductInfo. The plain edition and the N edition both
      // count as Home Premium.
      const int PRODUCT_HOME_PREMIUM = 3;
      const int PRODUCT_HOME_PREMIUM_N = 26;
      var isHomePremium = productType == PRODUCT_HOME_PREMIUM || productType == PRODUCT_HOME_PREMIUM_N;

      return isHomePremium;
    }

    #endregion

    #region Win XP

    /// <summary>The is personal suite.</summary>
    /// <returns>The <see cref="bool" />.</returns>
    public static bool IsPersonalSuite()
    {
      // Suite flags are read only on the NT platform. Any other platform returns false.
      if (Environment.OSVersion.Platform == PlatformID.Win32NT)
      {
        var osinfo = new OSVersionInfoEx();
        // The size field must be set before the call so that the API knows which structure layout
        // it was given.
        osinfo.dwOSVersionInfoSize = Marshal.SizeOf(osinfo);
        GetVersionEx(osinfo);

        const short VER_SUITE_PERSONAL = 0x00000200;
        // Only the personal suite bit is tested. Other suite bits in the mask are ignored.
        if ((osinfo.wSuiteMask & VER_SUITE_PERSONAL) == VER_SUITE_PERSONAL)
        {
          return true;
        }
      }

      return false;
    }
    #endregion
  }
}
