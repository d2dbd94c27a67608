/*
 * Declares COM interop for the fusion assembly cache: enum values, marshalled structs and IUnknown
 * interfaces whose methods return raw HRESULTs. AssemblyCache wraps the read side. A caller gets
 * an enumerator from CreateGACEnum and calls GetNextAssembly until it returns nonzero. Each
 * IAssemblyName it returns goes to GetName, GetVersion, GetCulture or GetPublicKeyToken. GetName
 * and the property reader each call fusion twice, first to learn the buffer size and then to fill
 * it, and every helper except GetNextAssembly turns a failed HRESULT into an exception.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.ComTypes;
using System.Globalization;
using System.Text;

namespace FenraLia.Utils
{
	#region CreateAssemblyNameObject.dwFlags enum

	/// <summary>
	/// These values are passed straight to native code, so each must keep its number rather than
	/// its position.
	/// </summary>
	public enum CREATE_ASM_NAME_OBJ_FLAGS
	{
		CANOF_PARSE_DISPLAY_NAME = 0x1,
		CANOF_SET_DEFAULT_VALUES = 0x2,
	}

	#endregion // CreateAssemblyNameObject.dwFlags


	#region AssemblyNameObject.dwFlags and AssemblyNameObject.DisplayName enums

	/// <summary>
	/// Bit values meant to be OR-ed together, as for the dwDisplayFlags argument of
	/// IAssemblyName.GetDisplayName.
	/// </summary>
	[Flags]
	public enum ASM_DISPLAY_FLAGS
	{
		VERSION = 0x1,
		CULTURE = 0x2,
		PUBLIC_KEY_TOKEN = 0x4,
		PUBLIC_KEY = 0x8,
		CUSTOM = 0x10,
		PROCESSORARCHITECTURE = 0x20,
		LANGUAGEID = 0x40,
	}


	/// <summary>
	/// No explicit values, so members number from 0 in declaration order and are sent as property
	/// ids. Inserting or reordering members changes which property GetProperty reads;
	/// ASM_NAME_PUBLIC_KEY_TOKEN is 1 and ASM_NAME_CULTURE is 8.
	/// </summary>
	public enum ASM_NAME
	{
		ASM_NAME_PUBLIC_KEY,
		ASM_NAME_PUBLIC_KEY_TOKEN,
		ASM_NAME_HASH_VALUE,
		ASM_NAME_NAME,
		ASM_NAME_MAJOR_VERSION,
		ASM_NAME_MINOR_VERSION,
		ASM_NAME_BUILD_NUMBER,
		ASM_NAME_REVISION_NUMBER,
		ASM_NAME_CULTURE,
		ASM_NAME_PROCESSOR_ID_ARRAY,
		ASM_NAME_OSINFO_ARRAY,
		ASM_NAME_HASH_ALGID,
		ASM_NAME_ALIAS,
		ASM_NAME_CODEBASE_URL,
		ASM_NAME_CODEBASE_LASTMOD,
		ASM_NAME_NULL_PUBLIC_KEY,
		ASM_NAME_NULL_PUBLIC_KEY_TOKEN,
		ASM_NAME_CUSTOM,
		ASM_NAME_NULL_CUSTOM,
		ASM_NAME_MVID,
		ASM_NAME_MAX_PARAMS
	}

	#endregion // AssemblyNameObject.dwFlags and AssemblyNameObject.DisplayName


	#region QueryAssemblyInfo.dwFlags enum

	[Flags]
	public enum ASM_CACHE_FLAGS
	{
		ASM_CACHE_ZAP = 0x1,
		ASM_CACHE_GAC = 0x2,
		ASM_CACHE_DOWNLOAD = 0x4,
	}
	#endregion // QueryAssemblyInfo.dwFlags


	#region IAssemblyName.CompareDisplayNames().dwCmpFlags and IAssemblyName.GetName().dwNameFlags enum

	[Flags]
	public enum ASM_CMP_FLAGS
	{
		NAME = 0x1,
		MAJOR_VERSION = 0x2,
		MINOR_VERSION = 0x4,
		BUILD_NUMBER = 0x8,
		REVISION_NUMBER = 0x10,
		PUBLIC_KEY_TOKEN = 0x20,
		CULTURE = 0x40,
		CUSTOM = 0x80,
		/// <summary>
		/// ALL ORs the eight component bits to 0xFF; DEFAULT (0x100) lies outside it, so ALL does
		/// not include DEFAULT.
		/// </summary>
		ALL = (NAME | MAJOR_VERSION | MINOR_VERSION | BUILD_NUMBER |
				REVISION_NUMBER | PUBLIC_KEY_TOKEN | CULTURE | CUSTOM),
		DEFAULT = 0x100,
	}
	#endregion


	#region AssemblyCacheItem.CreateStream().dwFlags enum
	public enum IASSEMBLYCACHE_INSTALL_FLAG
	{
		IASSEMBLYCACHE_INSTALL_FLAG_REFRESH = 0x1,
		IASSEMBLYCACHE_INSTALL_FLAG_FORCE_REFRESH = 0x2,
	}
	#endregion // AssemblyCacheItem.CreateStream().dwFlags

	#region IAssemblyCache.UninstallAssembly().pulDisposition enum

	/// <summary>
	/// Plain sequential codes 1 to 6, not bits, so compare a returned disposition by equality.
	/// </summary>
	public enum IASSEMBLYCACHE_UNINSTALL_DISPOSITION
	{
		IASSEMBLYCACHE_UNINSTALL_DISPOSITION_UNINSTALLED = 0x1,
		IASSEMBLYCACHE_UNINSTALL_DISPOSITION_STILL_IN_USE = 0x2,
		IASSEMBLYCACHE_UNINSTALL_DISPOSITION_ALREADY_UNINSTALLED = 0x3,
		IASSEMBLYCACHE_UNINSTALL_DISPOSITION_DELETE_PENDING = 0x4,
		IASSEMBLYCACHE_UNINSTALL_DISPOSITION_HAS_INSTALL_REFERENCES = 0x5,
		IASSEMBLYCACHE_UNINSTALL_DISPOSITION_REFERENCE_NOT_FOUND = 0x6,
	}

	#endregion

	#region IAssemblyCache.QueryAssemblyInfo().pAsmInfo structure

	/// <summary>
	/// Marshalled field by field in declaration order with Unicode strings, so fields must not be
	/// reordered or retyped; the ulong keeps the size field at 8 bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct ASSEMBLY_INFO
	{
		public uint cbAssemblyInfo;
		public uint dwAssemblyFlags;
		public ulong uliAssemblySizeInKB;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string pszCurrentAssemblyPathBuf;
		public uint cchBuf;
	}

	#endregion

	#region IAssemblyCache.CreateAssemblyCacheItem().pvReserved structure

	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct FUSION_INSTALL_REFERENCE
	{
		public uint cbSize;
		public uint dwFlags;
		public Guid guidScheme;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string szIdentifier;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string szNonCannonicalData;
	}

	#endregion

	#region IAssemblyCache interface

	/// <summary>
	/// COM binds these methods by vtable slot, not by name, so their declaration order must stay as
	/// it is. With PreserveSig each method returns its HRESULT as an int and nothing throws, so
	/// callers must check the result.
	/// </summary>
	[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("e707dcde-d1cd-11d2-bab9-00c04f8eceae")]
	public interface IAssemblyCache
	{
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int UninstallAssembly(uint dwFlags,
		[MarshalAs(UnmanagedType.LPWStr)] string pszAssemblyName,
		[MarshalAs(UnmanagedType.LPArray)] FUSION_INSTALL_REFERENCE[] pRefData, out uint pulDisposition);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int QueryAssemblyInfo(uint dwFlags,
		[MarshalAs(UnmanagedType.LPWStr)] string pszAssemblyName, ref ASSEMBLY_INFO pAsmInfo);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int CreateAssemblyCacheItem(uint dwFlags, IntPtr pvReserved,
		out IAssemblyCacheItem ppAsmItem, [MarshalAs(UnmanagedType.LPWStr)] string pszAssemblyName);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int CreateAssemblyScavenger([MarshalAs(UnmanagedType.IUnknown)] out Object ppAsmScavenger);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int InstallAssembly(uint dwFlags,
		[MarshalAs(UnmanagedType.LPWStr)] string pszManifestFilePath,
		[MarshalAs(UnmanagedType.LPArray)] FUSION_INSTALL_REFERENCE[] pRefData);
	}

	#endregion

	#region IAssemblyName, IAssemblyEnum and IAssemblyCacheItem interfaces

	/// <summary>
	/// An assembly's identity in the cache. The methods keep fusion's vtable order.
	/// </summary>
	[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("CD193BC0-B4BC-11d2-9833-00C04FC31D2E")]
	public interface IAssemblyName
	{
		[PreserveSig]
		int SetProperty(ASM_NAME PropertyId, IntPtr pvProperty, uint cbProperty);
		[PreserveSig]
		int GetProperty(ASM_NAME PropertyId, IntPtr pvProperty, ref uint pcbProperty);
		[PreserveSig]
		int Finalize();
		[PreserveSig]
		int GetDisplayName([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder szDisplayName, ref uint pccDisplayName, ASM_DISPLAY_FLAGS dwDisplayFlags);
		[PreserveSig]
		int BindToObject(ref Guid refIID, IntPtr pAsmBindSink, IntPtr pApplicationContext, [MarshalAs(UnmanagedType.LPWStr)] string szCodeBase, long llFlags, IntPtr pvReserved, uint cbReserved, out IntPtr ppv);
		[PreserveSig]
		int GetName(ref uint lpcwBuffer, [Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pwzName);
		[PreserveSig]
		int GetVersion(out uint pdwVersionHi, out uint pdwVersionLow);
		[PreserveSig]
		int IsEqual(IAssemblyName pName, ASM_CMP_FLAGS dwCmpFlags);
		[PreserveSig]
		int Clone(out IAssemblyName pName);
	}

	/// <summary>
	/// Walks the assemblies of one cache.
	/// </summary>
	[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("21b8916c-f28e-11d2-a473-00c04f8ef448")]
	public interface IAssemblyEnum
	{
		/// <summary>
		/// Returns 0 while there is one more assembly, and S_FALSE (1) past the last one.
		/// </summary>
		[PreserveSig]
		int GetNextAssembly(IntPtr ppAppCtx, out IAssemblyName ppName, uint dwFlags);
		[PreserveSig]
		int Reset();
		[PreserveSig]
		int Clone(out IAssemblyEnum ppEnum);
	}

	/// <summary>
	/// An assembly being installed into the cache.
	/// </summary>
	[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("9e3aaeb4-d1cd-11d2-bab9-00c04f8eceae")]
	public interface IAssemblyCacheItem
	{
		[PreserveSig]
		int CreateStream(uint dwFlags, [MarshalAs(UnmanagedType.LPWStr)] string pszStreamName, uint dwFormat, uint dwFormatFlags, out IStream ppIStream, ref long puliMaxSize);
		[PreserveSig]
		int Commit(uint dwFlags, out long pulDisposition);
		[PreserveSig]
		int AbortItem();
	}

	#endregion

	#region AssemblyCache

	/// <summary>
	/// Reads the global assembly cache through fusion.
	/// </summary>
	public static class AssemblyCache
	{
		/// <summary>
		/// Resolved from fusion.dll on first call; it reports failure through its int HRESULT
		/// rather than an exception.
		/// </summary>
		[DllImport("fusion.dll")]
		private static extern int CreateAssemblyEnum(out IAssemblyEnum pEnum, IntPtr pUnkReserved, IAssemblyName pName, ASM_CACHE_FLAGS dwFlags, IntPtr pvReserved);

		public static IAssemblyEnum CreateGACEnum()
		{
			IAssemblyEnum assemblyEnum;
			// A failing HRESULT becomes an exception, so a normal return always carries a usable
			// enumerator.
			Marshal.ThrowExceptionForHR(CreateAssemblyEnum(out assemblyEnum, IntPtr.Zero, null, ASM_CACHE_FLAGS.ASM_CACHE_GAC, IntPtr.Zero));
			return assemblyEnum;
		}

		/// <summary>
		/// Returns the HRESULT: 0 while there is one more assembly.
		/// </summary>
		public static int GetNextAssembly(IAssemblyEnum assemblyEnum, out IAssemblyName name)
		{
			// Unlike the other helpers this one does not throw; the caller stops on any nonzero
			// result and should use name only when the result is 0.
			return assemblyEnum.GetNextAssembly(IntPtr.Zero, out name, 0);
		}

		public static string GetName(IAssemblyName name)
		{
			uint size = 0;
			// This first call passes no buffer only to learn the required length; its HRESULT is
			// ignored and only the size written back is kept.
			name.GetName(ref size, null);
			var buffer = new StringBuilder((int)size);
			Marshal.ThrowExceptionForHR(name.GetName(ref size, buffer));
			return buffer.ToString();
		}

		public static Version GetVersion(IAssemblyName name)
		{
			uint high, low;
			Marshal.ThrowExceptionForHR(name.GetVersion(out high, out low));
			// high packs major in its upper 16 bits and minor in its lower 16, and low packs build
			// and revision the same way; high 0x00040002 with low 0x00030005 gives 4.2.3.5.
			return new Version((int)(high >> 16), (int)(high & 0xFFFF), (int)(low >> 16), (int)(low & 0xFFFF));
		}

		public static CultureInfo GetCulture(IAssemblyName name)
		{
			byte[] culture = GetProperty(name, ASM_NAME.ASM_NAME_CULTURE);
			// The culture bytes are UTF-16 and may end in NUL characters, which TrimEnd drops
			// before CultureInfo parses the name. An empty property maps to InvariantCulture. A
			// name CultureInfo does not know makes its constructor throw.
			return culture.Length == 0 ? CultureInfo.InvariantCulture : new CultureInfo(Encoding.Unicode.GetString(culture).TrimEnd('\0'));
		}

		public static byte[] GetPublicKeyToken(IAssemblyName name)
		{
			return GetProperty(name, ASM_NAME.ASM_NAME_PUBLIC_KEY_TOKEN);
		}

		private static byte[] GetProperty(IAssemblyName name, ASM_NAME property)
		{
			uint size = 0;
			// Same size probe as in GetName: the result is ignored and size ends up holding the
			// property's byte length, which may be 0.
			name.GetProperty(property, IntPtr.Zero, ref size);
			// The finally frees this unmanaged buffer even when the second call fails and
			// ThrowExceptionForHR throws.
			var buffer = Marshal.AllocHGlobal((int)size);
			try
			{
				Marshal.ThrowExceptionForHR(name.GetProperty(property, buffer, ref size));
				// Copies exactly the size reported by the second call, so a 0-length property
				// yields an empty array, which GetCulture relies on.
				var result = new byte[size];
				Marshal.Copy(buffer, result, 0, (int)size);
				return result;
			}
			finally
			{
				Marshal.FreeHGlobal(buffer);
			}
		}
	}

	#endregion
}
