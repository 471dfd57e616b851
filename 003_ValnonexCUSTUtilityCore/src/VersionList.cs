/*
 * A list of Version values tagged as either enumerated or a range, with a shortcut for adding
 * versions from their number parts.
 */
using System;
using System.Collections.Generic;



namespace Valnonex.CUSTUtility.Core
{
	public class VersionList : List<Version>
	{
		public enum Kind
		{
			Enumerated,
			Range
		}

		public Kind ListKind { get; }
		private Kind _listKind = Kind.Enumerated;


		public VersionList(Kind kind = Kind.Enumerated)
			: base()
		{
			ListKind = kind;
		}


		public void Add(int major, int minor, int? build = null, int? revision = null)
		{
			// Revision is used only together with build: Add(1, 2, null, 5) stores 1.2.
			if (build != null && revision != null)
				Add(new Version(major, minor, (int)build, (int)revision));
			else if (build != null)
				Add(new Version(major, minor, (int)build));
			else
				Add(new Version(major, minor));
		}
	}
}
