/*
 * Sorts type names by their position in the fixed TypeOrder list. Each name gets a numeric prefix
 * before an ordinary string comparison, and the reverse flag swaps the operands.
 */
namespace Valnonex.Pandora.BizLogic.ChangeSession
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	internal class TypeComparer : IComparer<string>
	{
		private readonly bool _reverseOrder;

		public TypeComparer(bool reverseOrder)
		{
			this._reverseOrder = reverseOrder;
		}

		public static bool IsSpecialType(string s)
		{
			return TypeOrder.Contains(s);
		}

		public int Compare(string x, string y)
		{
			x = GetOrderString(x);
			y = GetOrderString(y);
			return this._reverseOrder ? y.CompareTo(x) : x.CompareTo(y);
		}

		/// <summary>
		/// Listed names get their 1-based index padded to three digits, and unlisted names get
		/// "000". For example, "PDRActionType" becomes "013_PDRActionType" while "Foo" becomes
		/// "000_Foo", so unlisted names sort first in ascending order.
		/// </summary>
		private static string GetOrderString(string s)
		{
			var index = Array.IndexOf(TypeOrder, s);
			if (index < 0)
			{
				return "000_" + s;
			}

			return (index + 1).ToString("D3") + "_" + s;
		}

		public static string[] TypeOrder = {
			"PDRApplicationType",
			"PDRDataQueryType",
			"PDRContentWidgetTemplateType",
			"PDRContentWidgetTemplateViewType",
			"SVMEmailSignatureType",
			"PDRContentWidgetTypeEmail",
			"PDRContentWidgetTypeList",
			"PDRContentWidgetTypeBase",
			"PDRContentWidgetTypeDialog",
			"PDRContentWidgetTypeObjectDetails",
			"PDRContentWidgetTypeLandingPage",
			"PDRContentWidgetTypeWizard",
			"PDRActionType",
			"PDRContentStructureType",
			"PDRNavigationItemType",
			"PDRDataQueryFilterType"
		};
	}
}
