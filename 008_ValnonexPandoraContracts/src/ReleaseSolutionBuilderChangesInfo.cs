/*
 * Version numbers and options for releasing changes: keep them or not, object ids to include, and
 * per-entity file splitting.
 */
using System;

namespace Valnonex.Pandora.Contracts
{
	public class ReleaseSolutionBuilderChangesInfo
	{
		public int Major { get; set; }

		public int Minor { get; set; }

		public int Build { get; set; }

		public bool PreserveChanges { get; set; }

		public Guid[] IncludeObjects { get; set; }

		public bool SplitFilesByEntity { get; set; }
	}
}
