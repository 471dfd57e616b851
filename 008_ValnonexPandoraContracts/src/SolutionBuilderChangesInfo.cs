/*
 * A versioned set of changed objects, identified by Id with a three-part version number.
 */
using System;

namespace Valnonex.Pandora.Contracts
{
	public class SolutionBuilderChangesInfo
	{
		public Guid Id { get; set; }

		public int Major { get; set; }

		public int Minor { get; set; }

		public int Build { get; set; }

		public SolutionBuilderChangedObjectInfo[] Objects { get; set; }
	}
}
