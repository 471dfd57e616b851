/*
 * Holds a type name, a main class string and a list of object ids that starts empty rather than
 * null.
 */
using System;
using System.Collections.Generic;

namespace Valnonex.Pandora.BizLogic.Security.ObjectAccess
{
	public class AccessObjectInfo
	{
		public string TypeName { get; set; }

		public string MainClass { get; set; }

		public List<Guid> ObjectIds { get; set; } = new List<Guid>();
	}
}
