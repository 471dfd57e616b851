/*
 * Exposes a publish flag and an owning id, matching the same-named members of ICustomizable.
 */
using System;

namespace Valnonex.Pandora.Contracts
{
    public interface IPublishable
    {
        bool Published { get; set; }
        Guid Owner { get; set; }
    }
}
