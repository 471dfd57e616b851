using System;
using Valnonex.Contracts.Common.Security;

namespace Valnonex.Pandora.BizLogic.Audience
{
	/// <summary>
	/// Extensions for <see cref="IAudienceManager"/>.
	/// </summary>
	public static class AudienceExtensions
	{
		/// <summary>
		/// Checks audience.
		/// </summary>
		/// <param name="audienceManager">Audience manager.</param>
		/// <param name="userOwnership">User ownership.</param>
		/// <param name="audienceMemberIds">Audience IDs.</param>
		/// <param name="strictAdminCheck">Strict admin check.</param>
		/// <returns><c>true</c> if check passed; <c>false</c> otherwise.</returns>
		public static bool CheckMembersAudience(
			this IAudienceManager audienceManager,
			IUserOwnership userOwnership,
			Guid[] audienceMemberIds,
			bool strictAdminCheck = false)
		{
			// The audience is built from the given member IDs, then checked against the user's
			// ownership; strictAdminCheck is passed through unchanged.
			var audience = audienceManager.GetAudienceInfo(audienceMemberIds);
			return audienceManager.CheckAudience(userOwnership, audience, strictAdminCheck);
		}
	}
}
