/*
 * Changes the Windows desktop background for the current user, either to a solid colour or to a
 * bitmap, through user32 calls and the Control Panel registry keys. Both methods catch any
 * exception and report success or failure as a GenericResult instead of throwing.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Imaging;

using talnerex.SPS.DataLayer;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Security.Cryptography;

using Valnonex.Contracts.Common;
using talnerex.SPS.Utility; using talnerex.SPS.Contracts; using talnerex.SPS.Config; using talnerex.SPS.Instrumentation; using talnerex.SPS.Security; using Valnonex.BizLogic.Common; using Valnonex.Common; using Valnonex.StorageService.Contracts; using ServiceContracts = Valnonex.StorageService.Contracts; using Contracts = Valnonex.StorageService.Contracts; using static Valnonex.CUSTUtility.Core.Extensions; using talnerex.SPS.Engines;




namespace Valnonex.CUSTUtility.Core
{
	public static class Wallpaper
	{
		#region Desktop Colours
		///<summary>
		/// 1 = COLOR_DESKTOP
		/// -----------------
		/// Desktop
		/// </summary>
		public const int COLOR_DESKTOP = 1;

		public const int SPI_SETDESKWALLPAPER = 20;
		#endregion


		public enum Style : int
		{
			Tiled,
			Centered,
			Stretched
		}


		// set system colors
		[DllImport("user32.dll", EntryPoint = "SetSysColors")]
		private static extern bool SetSysColors(int cElements, int[] lpaElements, int[] lpaRgbValues);

		[DllImport("user32.dll", EntryPoint = "SystemParametersInfo", CharSet = CharSet.Auto)]
		private static extern int SystemParametersInfo(int uAction, int uParam, string lpvParam, int fuWinIni);

		public const int SPIF_UPDATEINIFILE = 0x01;
		public const int SPIF_SENDWININICHANGE = 0x02;


		public static GenericResult SetColor(Color color)
		{
			try
			{
				// Remove wallpaper
				SystemParametersInfo(SPI_SETDESKWALLPAPER, 0, "", SPIF_UPDATEINIFILE | SPIF_SENDWININICHANGE);

				// change system colors
				int[] elements = { COLOR_DESKTOP };
				System.Drawing.Color[] Propcolor1 = { color};

				// ToWin32 gives a COLORREF laid out as 0x00BBGGRR, so pure red becomes 0x000000FF.
				int[] colors =
				{
					ColorTranslator.ToWin32(Propcolor1[0])
				};

				// SetSysColors changes the colour only for the running session; the registry value
				// written below is what keeps it after the next sign-in.
				SetSysColors(elements.Length, elements, colors);

				RegistryKey key = Registry.CurrentUser.OpenSubKey("Control Panel\\Colors", true);
				// If the key is missing, the wallpaper has already been removed and the colour
				// applied, yet the result reports failure.
				if (key != null)
					key.SetValue("Background", $"{color.R} {color.G} {color.B}");
				else
					return new GenericResult(false, "Registry key was not found");
			}
			catch (Exception e)
			{
				return new GenericResult(e, "Desktop color could not be set.");
			}

			return new GenericResult(true, null);
		}

		public static GenericResult SetBitmap(Bitmap bmp, Style style)
		{
			try
			{
				// Save bitmap
				string tempPath = Path.Combine(Path.GetTempPath(), "wallpaper.bmp");
				// Saves to one fixed file in the temp folder, so each call overwrites the previous
				// wallpaper image.
				bmp.Save(tempPath, ImageFormat.Bmp);

				// Set style
				RegistryKey key = Registry.CurrentUser.OpenSubKey("Control Panel\\Desktop", true);
				if (key != null)
				{
					// Stretched writes style 2, while Tiled and Centered write 1. Only Tiled sets
					// TileWallpaper to 1, so Centered ends as 1 and 0.
					key.SetValue("WallpaperStyle", style == Style.Stretched ? "2" : "1");
					key.SetValue("TileWallpaper", style == Style.Tiled ? "1" : "0");

					// Set wallpaper on background
					SystemParametersInfo(SPI_SETDESKWALLPAPER, 0, tempPath, SPIF_UPDATEINIFILE | SPIF_SENDWININICHANGE);
				}
				else
					return new GenericResult(false, "Registry key was not found");
			}
			catch (Exception e)
			{
				return new GenericResult(e, "Desktop image could not be set.");
			}

			return new GenericResult(true, null);
		}
	}
}
