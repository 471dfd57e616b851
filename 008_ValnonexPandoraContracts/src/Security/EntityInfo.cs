/*
 * Identifies an entity by Id, name, title and description, with a flag named SpsCommonClassBased.
 */
using System;

namespace Valnonex.Pandora.Contracts.Security
{
    public class EntityInfo
    {
        public Guid Id { get; set; }
        public string Title { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool SpsCommonClassBased { get; set; }
    }
}
