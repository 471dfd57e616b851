/*
 * Pairs an entity name with a list of object ids.
 */
using System;

namespace Valnonex.Pandora.Contracts.DeleteEntity
{
    public class SingleTypeObjectList
    {
        public string Entity { get; set; }
        public Guid[] Ids { get; set; }
    }
}
