/*
 * One stored key and value that belongs to a user, with its own id.
 */
using System;

namespace Valnonex.Pandora.Contracts.UserStorage
{
    public class UserStorageInfo
    {
        public Guid Id { get; set; }

        public Guid UserId { get; set; }

        public string Key { get; set; }

        public string Value { get; set; }
    }
}
