/*
 * Identifies one object by entity name and Id, plus the ObjectLinkMode to apply.
 */
using System;

namespace Valnonex.Pandora.Contracts
{
    public class ObjectLinkInfo
    {
        public string EntityName { get; set; }

        public Guid ObjectID { get; set; }

        public ObjectLinkMode Mode { get; set; }
    }
}
