using System.Runtime.InteropServices;

namespace FenraLia.Utils
{
  /// <summary>
  /// Windows' OSVERSIONINFO. dwOSVersionInfoSize must hold the structure's size before the call.
  /// </summary>
  [StructLayout(LayoutKind.Sequential)]
  public class OSVersionInfo
  {
    public int dwOSVersionInfoSize;
    public int dwMajorVersion;
    public int dwMinorVersion;
    public int dwBuildNumber;
    public int dwPlatformId;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
    public string szCSDVersion;
  }

  /// <summary>
  /// Windows' OSVERSIONINFOEX: OSVERSIONINFO followed by the service pack, suite and product type.
  /// </summary>
  [StructLayout(LayoutKind.Sequential)]
  public class OSVersionInfoEx
  {
    public int dwOSVersionInfoSize;
    public int dwMajorVersion;
    public int dwMinorVersion;
    public int dwBuildNumber;
    public int dwPlatformId;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
    public string szCSDVersion;
    public short wServicePackMajor;
    public short wServicePackMinor;
    public short wSuiteMask;
    public byte wProductType;
    public byte wReserved;
  }
}
