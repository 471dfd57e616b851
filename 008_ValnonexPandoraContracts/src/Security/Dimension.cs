/*
 * A named dimension with an inherit flag; its InternalId is a fresh Guid per instance unless set.
 */
using System;

namespace Valnonex.Pandora.Contracts.Security
{
    public class Dimension
    {
        public Guid Id { get; set; }
        public Guid InternalId { get; set; } = Guid.NewGuid();
        public string Name { get; set; }
        public bool Inherit { get; set; }
    }
}
