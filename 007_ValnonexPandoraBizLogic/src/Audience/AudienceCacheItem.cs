using System;
using Valnonex.Contracts.Common.Security;

namespace Valnonex.Pandora.BizLogic.Audience
{
	/// <summary>
	/// Audience cache item.
	/// </summary>
	internal class AudienceCacheItem
	{
		/// <summary>
		/// Id.
		/// </summary>
		public Guid ObjectId { get; set; }

		/// <summary>
		/// Audience info.
		/// </summary>
		public AudienceInfo AudienceInfo { get; set; }
	}
}
