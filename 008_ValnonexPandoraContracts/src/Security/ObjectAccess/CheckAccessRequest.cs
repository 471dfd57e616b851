/*
 * Pairs a user id with the objects whose access is to be checked.
 */
using System;

namespace Valnonex.Pandora.Contracts.Security.ObjectAccess
{
    public class CheckAccessRequest
    {
        public Guid UserId { get; set; }
        public CheckAccessObject[] Objects { get; set; }
    }
}
