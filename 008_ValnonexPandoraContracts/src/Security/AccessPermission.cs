/*
 * Holds read, write, create and delete access levels, each starting Undefined, with an InternalId
 * that gets a fresh Guid per instance unless overwritten.
 */
using System;

namespace Valnonex.Pandora.Contracts.Security
{
    public class AccessPermission
    {
        public Guid InternalId { get; set; } = Guid.NewGuid();
        public AccessLevel ReadAccess { get; set; } = AccessLevel.Undefined;
        public AccessLevel WriteAccess { get; set; } = AccessLevel.Undefined;
        public AccessLevel CreateAccess { get; set; } = AccessLevel.Undefined;
        public AccessLevel DeleteAccess { get; set; } = AccessLevel.Undefined;
    }
}
