/*
 * An entity reference that also carries the properties and fragment ids for a partial export. Both
 * default to empty collections, not null.
 */
using Valnonex.Pandora.Contracts;

using Valnonex.Pandora.Contracts.Entity;
namespace Valnonex.Pandora.BizLogic.ConfigurationProject.DataChanges.Exporter
{
    internal class EntityPropertyObject: EntityObject
    {
        public (string, string)[] Properties { get; set; } = System.Array.Empty<(string, string)>();

        public System.Collections.Generic.Dictionary<string, System.Guid[]> Fragments { get; set; } = new System.Collections.Generic.Dictionary<string, System.Guid[]>();
    }
}
