/*
 * Reads control descriptors and their metadata: all descriptors keyed by ID, their styles, their
 * properties, the inheritance names from a comma-separated column, and the property names, titles
 * and editors for a set of descriptor IDs. Styles and properties join to their descriptor on the
 * shared [Expression-ObjectID]. That join turns the owner of each style or property row into the
 * descriptor's ID, which is what callers group by.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Valnonex.Common.Json;
using Valnonex.Pandora.Contracts.ControlDescriptors;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence
{
    /// <summary>
    /// Control descriptors: rows of PDRControlDescriptorClassBase (ID = descriptor ID; Inherits: the names of the
    /// descriptors it inherits from, comma separated), their properties in PDRControlDescriptorClassProperty and
    /// styles in PDRControlDescriptorClassStyle (StyleParts as a JSON object), both rows of the descriptor's object.
    /// </summary>
    public class ControlDescriptorRepository : RepositoryBase, IControlDescriptorRepository
    {
        public ControlDescriptorRepository(IDbProvider dbProvider) : base(dbProvider)
        {
        }

        /// <summary>
        /// ToDictionary throws if two rows share an ID. A NULL Position becomes 100 here, while
        /// property positions default to 0.
        /// </summary>
        public Dictionary<Guid, ControlDescriptor> GetAllDescriptors() =>
            Sql("SELECT ID, Name, Title, Description, Category, Icon, TagName, Position, Hidden, NonVisual FROM PDRControlDescriptorClassBase").Rows.Cast<DataRow>()
                .ToDictionary(r => GuidOf(r, "ID"), r => new ControlDescriptor
                {
                    Id = GuidOf(r, "ID"), Name = r["Name"] as string, Title = r["Title"] as string, Description = r["Description"] as string, Category = r["Category"] as string,
                    Icon = r["Icon"] as string, TagName = r["TagName"] as string, Position = r.IsNull("Position") ? 100 : Convert.ToInt32(r["Position"]),
                    Hidden = Flag(r, "Hidden"), NonVisual = Flag(r, "NonVisual"),
                });

        /// <summary>
        /// StyleParts JSON is read as a name-to-value dictionary. An empty dictionary stands in
        /// when deserialization yields null, so StyleParts is never null.
        /// </summary>
        public ControlDescriptorStyle[] GetControlDescriptorStyles() =>
            Sql("SELECT s.ID, d.ID AS Descriptor, s.Name, s.StyleParts FROM PDRControlDescriptorClassStyle s JOIN PDRControlDescriptorClassBase d ON d.[Expression-ObjectID] = s.[Expression-ObjectID]")
                .Rows.Cast<DataRow>().Select(r => new ControlDescriptorStyle
                {
                    Id = GuidOf(r, "ID"), ControlDescriptorId = GuidOf(r, "Descriptor"), Name = r["Name"] as string,
                    StyleParts = (r["StyleParts"] as string).FromJson<Dictionary<string, string>>() ?? new Dictionary<string, string>(),
                }).ToArray();

        /// <summary>
        /// Returns a lookup because one descriptor has many properties. ToLookup keeps source
        /// order, so ORDER BY Position leaves each group sorted. A descriptor without properties
        /// gets an empty sequence from the lookup.
        /// </summary>
        public ILookup<Guid, ControlPropertyDescriptor> GetAllPropertyDescriptors() =>
            Sql("SELECT p.ID, d.ID AS Descriptor, p.Name, p.Title, p.Category, p.RelatedProperty, p.Position, p.Required, p.Hidden, p.Description " +
                "FROM PDRControlDescriptorClassProperty p JOIN PDRControlDescriptorClassBase d ON d.[Expression-ObjectID] = p.[Expression-ObjectID] ORDER BY p.Position")
                .Rows.Cast<DataRow>().ToLookup(r => GuidOf(r, "Descriptor"), r => new ControlPropertyDescriptor
                {
                    Id = GuidOf(r, "ID"), Name = r["Name"] as string, Title = r["Title"] as string, Category = r["Category"] as string, RelatedProperty = r["RelatedProperty"] as string,
                    Position = r.IsNull("Position") ? 0 : Convert.ToInt32(r["Position"]), Required = Flag(r, "Required"), Hidden = Flag(r, "Hidden"), Description = r["Description"] as string,
                });

        /// <summary>
        /// Example: Inherits "Base, Input," on descriptor X yields "Base" and "Input" under X,
        /// because empty entries are dropped and names trimmed. NULL Inherits rows are filtered out
        /// in SQL before Split runs.
        /// </summary>
        public ILookup<Guid, string> GetDescriptorInheritanceMap() =>
            Sql("SELECT ID, Inherits FROM PDRControlDescriptorClassBase WHERE Inherits IS NOT NULL").Rows.Cast<DataRow>()
                .SelectMany(r => (r["Inherits"] as string).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(name => (Id: GuidOf(r, "ID"), Name: name.Trim())))
                .ToLookup(i => i.Id, i => i.Name);

        public ControlPropertyInfo[] GetProperties(Guid[] controlIds) =>
            controlIds.Length == 0
                ? new ControlPropertyInfo[0]
                : Sql("SELECT p.Name, p.Title, p.Editor FROM PDRControlDescriptorClassProperty p JOIN PDRControlDescriptorClassBase d ON d.[Expression-ObjectID] = p.[Expression-ObjectID] " +
                      $"WHERE d.ID IN ({string.Join(", ", controlIds.Select((_, i) => "@c" + i))})", controlIds.Select((c, i) => ("@c" + i, (object)c)).ToArray())
                    .Rows.Cast<DataRow>().Select(r => new ControlPropertyInfo { Name = r["Name"] as string, Title = r["Title"] as string, Editor = r["Editor"] as string }).ToArray();

        /// <summary>
        /// NULL becomes Guid.Empty, a Guid cell is used as is, and other values are parsed from
        /// their text.
        /// </summary>
        private static Guid GuidOf(DataRow r, string column) => r.IsNull(column) ? Guid.Empty : r[column] is Guid g ? g : Guid.Parse(r[column].ToString());

        /// <summary>
        /// NULL reads as false; other values go through Convert.ToBoolean.
        /// </summary>
        private static bool Flag(DataRow r, string column) => !r.IsNull(column) && Convert.ToBoolean(r[column]);
    }
}
