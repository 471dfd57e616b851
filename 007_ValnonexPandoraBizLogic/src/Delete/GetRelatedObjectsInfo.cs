/*
 * Describes one related-object lookup: which deleted objects to match, the table and object-ID
 * filter path to search, and how to build each result entry.
 */
using System;
using System.Collections.Generic;
using Valnonex.BizLogic.Client.CascadeDelete;

namespace Valnonex.Pandora.BizLogic.Delete
{
	internal class GetRelatedObjectsInfo
	{
		public ICollection<DeleteObjectInfo> DeletedObjects { get; set; }
		public string TableName { get; set; }
		public string ObjectIdFilter { get; set; }
		public Func<Guid, Guid, Guid, DeleteObjectInfo> CreateDeleteInfoFunc { get; set; }
	}
}
