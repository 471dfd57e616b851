using Valnonex.Contracts.Common.Security;
using Valnonex.Pandora.Contracts;

namespace Valnonex.Pandora.Persistence.Contracts.DataContracts
{
    /// <summary>A stored entity action with its type filter and audience.</summary>
    public class ActionData : EntityActionInfo
    {
        /// <summary>Whether <see cref="EntityActionInfo.Types"/> lists the types the action is for (Allow) or not for (Deny).</summary>
        public ActionFilterType TypeFilter { get; set; }

        public AudienceInfo Audience { get; set; } = new AudienceInfo();
    }
}
