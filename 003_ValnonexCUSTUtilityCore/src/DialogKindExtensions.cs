/*
 * Converts between the two dialog-kind enums in both directions, mapping Legacy, Preview and
 * Dialog one to one.
 */
using System;

namespace Valnonex.CUSTUtility.Core
{
	public static class DialogKindExtensions
	{
		public static DialogPageInfoKind ToDialogPageInfo(this PltoDialogKind dialogKind)
		{
			switch (dialogKind)
			{
				case PltoDialogKind.Legacy_0:
					return DialogPageInfoKind.Legacy;
				case PltoDialogKind.Preview_1:
					return DialogPageInfoKind.Preview;
				case PltoDialogKind.Dialog_2:
					return DialogPageInfoKind.Dialog;
				default:
					// Any value outside the three mapped members throws rather than falling back
					// to a default kind.
					throw new ArgumentOutOfRangeException(nameof(dialogKind), dialogKind, null);
			}
		}

		/// <summary>Sets Dialog-Kind for detection, display, sort and parameter-handling</summary>
		public static PltoDialogKind ToDialogKind(this DialogPageInfoKind infoKind) {
			switch (infoKind) {
			case DialogPageInfoKind.Dialog:
				return PltoDialogKind.Dialog_2;
			case DialogPageInfoKind.Preview:
				return PltoDialogKind.Preview_1;
			case DialogPageInfoKind.Legacy:
				return PltoDialogKind.Legacy_0;
			default:
				throw new ArgumentOutOfRangeException(nameof(infoKind), infoKind, null);
			}
		}
	}
}
