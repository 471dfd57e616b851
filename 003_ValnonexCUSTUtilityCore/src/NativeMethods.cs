/*
 * Asks the Windows shell, through SHGetFileInfo in shell32, for the type description it shows for
 * a file name, returning "File" when the call returns zero.
 */
using System;
using System.Runtime.InteropServices;

namespace Valnonex.CUSTUtility.Core
{
	// Interop to native Windows code
	public class NativeMethods
	{
		/// <summary>
		/// Sequential layout mirrors the native SHFILEINFO; the fixed string lengths must match its
		/// character arrays or later fields are read from the wrong offsets.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		private struct SHFILEINFO
		{
			public SHFILEINFO(bool b)
			{
				hIcon = IntPtr.Zero;
				iIcon = 0;
				dwAttributes = 0;
				szDisplayName = "";
				szTypeName = "";
			}
			public IntPtr hIcon;
			public int iIcon;
			public uint dwAttributes;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
			public string szDisplayName;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
			public string szTypeName;
		};

		[DllImport("shell32.dll", CharSet = CharSet.Unicode)]
		private static extern IntPtr SHGetFileInfo(string pszPath, int dwFileAttributes, ref SHFILEINFO shinfo, uint cbfileInfo, int uFlags);

		[Flags]
		public enum SHGFI : int
		{
			SHGFI_ICON = 0x000000100,
			SHGFI_DISPLAYNAME = 0x000000200,
			SHGFI_TYPENAME = 0x000000400,
			SHGFI_ATTRIBUTES = 0x000000800,
			SHGFI_ICONLOCATION = 0x000001000,
			SHGFI_EXETYPE = 0x000002000,
			SHGFI_SYSICONINDEX = 0x000004000,
			SHGFI_LINKOVERLAY = 0x000008000,
			SHGFI_SELECTED = 0x000010000,
			SHGFI_ATTR_SPECIFIED = 0x000020000,
			/// <summary>
			/// Zero, so OR-ing it in adds nothing; it is the state when SHGFI_SMALLICON is absent.
			/// </summary>
			SHGFI_LARGEICON = 0x000000000,
			SHGFI_SMALLICON = 0x000000001,
			SHGFI_OPENICON = 0x000000002,
			SHGFI_SHELLICONSIZE = 0x000000004,
			SHGFI_PIDL = 0x000000008,
			SHGFI_USEFILEATTRIBUTES = 0x000000010,
			SHGFI_ADDOVERLAYS = 0x000000020,

			SHGFI_OVERLAYINDEX = 0x000000040,
		}

		const int FILE_ATTRIBUTE_NORMAL = 0x00000080;

		public static string GetShellFileType(string fileName)
		{
			SHFILEINFO shinfo = new SHFILEINFO(true);
			// SHGFI_USEFILEATTRIBUTES makes the shell use the passed FILE_ATTRIBUTE_NORMAL instead
			// of reading the file, so the name need not exist; Marshal.SizeOf supplies the buffer
			// size the call expects.
			IntPtr fileInfo = NativeMethods.SHGetFileInfo(fileName, NativeMethods.FILE_ATTRIBUTE_NORMAL, ref shinfo, (uint)Marshal.SizeOf(shinfo), (int)(SHGFI.SHGFI_USEFILEATTRIBUTES | SHGFI.SHGFI_TYPENAME));
			return fileInfo != IntPtr.Zero ? shinfo.szTypeName : "File";
		}
	}
}
