/*
 * One changed object: its id, entity type, display text and change type as a string.
 */
using System;

namespace Valnonex.Pandora.Contracts
{
	public class SolutionBuilderChangedObjectInfo
	{
		public Guid Id { get; set; }

		public string EntityType { get; set; }

		public string DisplayString { get; set; }

		public string ChangeType { get; set; }
	}
}
