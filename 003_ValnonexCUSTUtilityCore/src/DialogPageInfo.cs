/*
 * Plain data for one dialog page, plus event arguments that carry such a page.
 */
using System;

namespace Valnonex.CUSTUtility.Core {
	public class DialogPageInfo {
		/// <summary>
		/// This is the first key DialogPageComparer sorts on.
		/// </summary>
		public DialogPageInfoKind MainSortIndex;
		public string ContentUserControl;
		public string Name;
		public string WidgetName;
		public int Position;
		public string Section;
		public int SectionPosition;
		public bool Visible;
		public bool IsGenerated;
		public Guid ObjectID;
		public Guid ObjectTypeID;
		public Guid TypeID;
		public string TypeName;

		public string FullSection => Strings.CoalesceW(WidgetName, Section);
	}

	public class DialogPageEventArgs : EventArgs {
		public DialogPageInfo Page { get; }
		public DialogPageEventArgs(DialogPageInfo page) {
			Page = page;
		}
	}
}
