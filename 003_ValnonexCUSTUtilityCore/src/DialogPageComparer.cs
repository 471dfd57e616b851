/*
 * Orders dialog pages for sorting in six steps, falling through to the next key only on a tie.
 */
using System;
using System.Collections.Generic;

namespace Valnonex.CUSTUtility.Core {
	public class	DialogPageComparer : IComparer<DialogPageInfo> {

		public int Compare(DialogPageInfo x, DialogPageInfo y) {
			// Kind first, then widget name, section position, section, position and name; the
			// string keys compare ignoring case.
			var retVal = x.MainSortIndex.CompareTo(y.MainSortIndex);
			if (retVal == 0)
				retVal = String.Compare(x.WidgetName, y.WidgetName, StringComparison.InvariantCultureIgnoreCase);
			if (retVal == 0)
				retVal = x.SectionPosition.CompareTo(y.SectionPosition);
			if (retVal == 0)
				retVal = String.Compare(x.Section, y.Section, StringComparison.InvariantCultureIgnoreCase);
			if (retVal == 0)
				retVal = x.Position.CompareTo(y.Position);
			if (retVal == 0)
				retVal = String.Compare(x.Name, y.Name, StringComparison.InvariantCultureIgnoreCase);
			return retVal;
		}

	}
}
