/*
 * Carries customization diffs with their originals for the non-visual part, the data model and
 * each view's layout, plus system flags.
 */
using System;
using System.Collections.Generic;

namespace Valnonex.Pandora.Contracts
{
	public class MergeCustomizationsInfo
	{
		public string[] NonVisualDiffs { get; set; }
		public string[] DataModelDiffs { get; set; }

		public bool IsSystem { get; set; }

		public MergeViewCustomizationsInfo[] Views { get; set; }

        public string NonVisualOriginal { get; set; }

		public string DataModelOriginal { get; set; }

	}

	public class MergeViewCustomizationsInfo
	{
		public Guid ViewId { get; set; }

		public List<string> Diffs { get; set; }

		public string OriginalLayout { get; set; }

		public bool IsSystem { get; set; }
	}
}
