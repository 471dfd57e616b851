// Stand-in for the application platform.
using System;
using System.Collections.Generic;
using DataTable = System.Data.DataTable;
using Valnonex.Contracts.Platform.Schema.DataContracts;
namespace Valnonex.Data.Asql
{
    /// <summary>The schema the ASQL editor completes and verifies against.</summary>
    public interface IAsqlMetadataProvider
    {
        IEnumerable<SchemaEntryDescriptor> LoadDataDefinitions();
        IEnumerable<SchemaEntryDescriptor> LoadDataDefinitions(string filter);
        IEnumerable<SchemaEntryDescriptor> LoadConfigurationItems();
        IEnumerable<SchemaEntryDescriptor> LoadConfigurationItems(string filter);
        IEnumerable<SchemaEntryDescriptor> GetTypeSiblings(Guid id);
        SchemaEntryDescriptor GetItem(SchemaType rootElementType, string name);
        SchemaEntryDescriptor GetItem(SchemaType rootElementType, Guid id);
        IEnumerable<SchemaEntryDescriptor> GetTypeChilds(SchemaEntryDescriptor item);
        IEnumerable<SchemaEntry> GetAttributes(SchemaEntryDescriptor item);
        IEnumerable<SchemaEntry> GetAttributes(string name);
        SchemaEntryDescriptor GetRelationTarget(SchemaEntryDescriptor owner, SchemaEntry attribute);
        DataTable ExecuteQuery(SchemaEntryDescriptor root, string whereClause, string columnsClause);
        string GetQuerySql(SchemaEntryDescriptor root, string whereClause, string columnsClause);
    }
}
