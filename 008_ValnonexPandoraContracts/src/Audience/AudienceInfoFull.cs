using System;
using Valnonex.Contracts.Common;

namespace Valnonex.Pandora.Contracts.Audience
{
    /// <summary>
    /// One member of an audience tree, with the audience it was reached through (Parent) and its
    /// display data.
    /// </summary>
    public class AudienceInfoFull : ObjectDescriptorWithFragment
    {
        public Guid Parent { get; set; }

        public bool Unrestricted { get; set; }

        public bool StrictAdminControl { get; set; }
    }
}
