/*
 * Names one object for an access check by ObjectId, plus CiName and AcomType strings.
 */
using System;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Contracts.Security.ObjectAccess
{
    public class CheckAccessObject
    {
        public string CiName { get; set; }
        public string AcomType { get; set; }
        public Guid ObjectId { get; set; }
    }
}
