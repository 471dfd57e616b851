using System;

namespace Valnonex.Contracts.Common.Security
{
    /// <summary>
    /// One audience to store for each of the given objects.
    /// </summary>
    public class UpdateAudienceInfo
    {
        public Guid[] ObjectIds { get; set; } = Array.Empty<Guid>();

        public AudienceInfo Audience { get; set; } = new AudienceInfo();
    }
}
