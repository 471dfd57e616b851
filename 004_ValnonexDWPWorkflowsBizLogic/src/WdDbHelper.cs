/*
 * Reads schema metadata and data rows for the workflow designer. It resolves schema names to class
 * or type objects, looks up fragment and object ids with their display strings, and turns pickup
 * values into display references. Most id lookups share a filter that matches either the ID column
 * or the [Expression-ObjectId] column, so callers may pass either id. Pickup tables are cached per
 * pickup name. GetObjectDetails first reads a row's type case, then chooses between the fragment
 * query and a type-specific query.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Valnonex.Common;
using Valnonex.Common.Collections;
using Valnonex.DWP.Workflows.BizLogic.Extensions;
using Valnonex.DWP.Workflows.Contracts;
using Valnonex.Persistence.Contracts;
using Valnonex.Workflows.Activities.Common.Data;
using talnerex.SPS.DataLayer;

namespace Valnonex.DWP.Workflows.BizLogic
{
    /// <summary>
    /// short utility class for accessing the database
    /// </summary>
    internal class WdDbHelper : IWdDbHelper
    {
        private readonly IDbProvider _dbProvider;
        private readonly ISchemaService _schemaService;
        private readonly IEnumerationProvider _enumerationProvider;
        /// <summary>
        /// The cache key is the pickup name alone; the value and display column names are not part
        /// of it.
        /// </summary>
        private readonly ICollectionCache<string, Dictionary<int, string>> _pickupCache;

        public WdDbHelper(IDbProvider dbProvider, ISchemaService schemaService, IEnumerationProvider enumerationProvider, ICacheProvider cacheProvider)
        {
            _dbProvider = dbProvider;
            _schemaService = schemaService;
            _enumerationProvider = enumerationProvider;
            // Cache entries are created with a one-minute lifetime.
            _pickupCache = cacheProvider?.Create<string, Dictionary<int, string>>("WdDbHelperPickupCache", TimeSpan.FromMinutes(1));
        }

        public bool TryGetFragmentId(string className, Guid id, out Guid fragmentId)
        {
            // An empty class name returns false without querying the database.
            if (className.IsNullOrEmpty())
            {
                fragmentId = Guid.Empty;
                return false;
            }

            // Because the filter also matches [Expression-ObjectId], the id passed in may be the
            // object's id; the ID column read back is the fragment's own.
            var rows = _dbProvider.GetData(className, "ID", GetFilterById("@id"), ("@id", id)).Rows;
            if (rows.Count == 0)
            {
                fragmentId = Guid.Empty;
                return false;
            }

            // When several rows match, only the first one is used.
            fragmentId = rows[0]["ID"].ParseGuid();
            return true;
        }

        public SchemaObjectDescriptor GetObjectDescriptor(string schemaName)
        {
            // ObjectId comes from GetSchemaItem, which prefers a class; a name that also resolves
            // through GetType is marked EntityType, otherwise EntityClass.
            return schemaName.IsNullOrEmpty() ? null : new SchemaObjectDescriptor()
            {
                ObjectId = GetSchemaItem(schemaName).Id,
                SchemaObjectName = schemaName,
                SchemaObjectType = _schemaService.GetType(schemaName) != null ? SchemaObjectType.EntityType : SchemaObjectType.EntityClass
            };
        }

        public Dictionary<int, string> GetPickupData(string pickupName, string valueColumn = "Value", string displayNameColumn = "DisplayString")
        {
            // The value column is parsed as int and the display column as string; ToDictionary
            // throws if two rows have the same value.
            return _pickupCache.AddOrGetExisting(pickupName, () => _enumerationProvider.GetEnumeration(pickupName, true).Rows.Cast<DataRow>().ToDictionary(r => r[valueColumn].ParseInt(), r => r[displayNameColumn].ParseString()));
        }

        public StaticPickupReference GetStaticPickupReference(string pickupName, int? value)
        {
            if (value == null)
            {
                return null;
            }

            // The language pickup is keyed by its LCID column; every other pickup uses Value.
            var (valueColumn, displayValueColumn) = GetPickupAttributeNames(pickupName);
            var dictionary = GetPickupData(pickupName, valueColumn, displayValueColumn);

            // A value missing from the pickup gives null. Example: value 3 with display "High"
            // gives "High (3)"; an empty display name gives "3".
            return !dictionary.TryGetValue(value.Value, out var displayName)
                ? null
                : new StaticPickupReference()
                {
                    Value = value,
                    DisplayString = displayName.IsNullOrEmpty() ? value.ToString() : $"{displayName} ({value})",
                    ResultSchemaObject = GetObjectDescriptor(pickupName)
                };
        }

        private static (string valueColumn, string displayValueColumn) GetPickupAttributeNames(string pickupName)
        {
            return pickupName switch
            {
                "SPSSoftwarePickupLanguage" => ("LCID", "DisplayString"),
                _ => ("Value", "DisplayString")
            };
        }

        /// <summary>
        /// Looks up a class first and a type second; returns null when neither exists.
        /// </summary>
        public SchemaObject GetSchemaItem(string schemaName)
        {
            SchemaObject schemaItem = _schemaService.GetClass(schemaName);
            if (schemaItem == null)
            {
                schemaItem = _schemaService.GetType(schemaName);
            }

            return schemaItem;
        }

        private static string GetFilterById(string idValue = "@id", bool includeObjectId = true)
        {
            // Example: "@id" gives "ID = @id or [Expression-ObjectId] = @id", or just "ID = @id"
            // when includeObjectId is false; formatting uses the invariant culture.
            return includeObjectId ? FormattableString.Invariant($"ID = {idValue} or [Expression-ObjectId] = {idValue}") : FormattableString.Invariant($"ID = {idValue}");
        }

        private DataRow GetFirstRowData(string className, Guid id, string columns, bool includeObjectId = true)
        {
            return _dbProvider.GetData(className, columns, GetFilterById("@id", includeObjectId), ("@id", id)).Rows.Cast<DataRow>().FirstOrDefault();
        }

        private (Guid id, string displayString) GetItemDetails(string schemaName, Guid id, string displayExpression, bool alsoCheckRelatedObjectId = true)
        {
            // When the schema defines no display expression, the id cast to a string serves as the
            // display text.
            displayExpression ??= "Cast(id, string)";
            var firstRowData = GetFirstRowData(schemaName, id, $"ID, {displayExpression} as DisplayString", alsoCheckRelatedObjectId);
            // No matching row gives (Guid.Empty, null).
            return firstRowData == null ? (Guid.Empty, null) : (firstRowData["ID"].ParseGuid(), firstRowData["DisplayString"].ParseString());
        }

        public (Guid id, string displayString) GetFragmentDetails(string className, Guid id)
        {
            return className.IsNullOrEmpty() ? (Guid.Empty, null) : GetItemDetails(className, id, _schemaService.GetClass(className).DisplayExpression);
        }

        public (Guid id, string displayString) GetObjectDetails(string className, Guid id)
        {
            string typeName;
            // An empty class name, or a row with no resolvable type case, gives (Guid.Empty,
            // null).
            if (className.IsNullOrEmpty() || (typeName = GetTypeName(className, id)) == null)
            {
                return (Guid.Empty, null);
            }

            var objectTypeSchema = _schemaService.GetType(typeName);
            // Simple types are read through the class's fragment query; other types query the
            // type's own data by ID alone, without the object-id alternative.
            return objectTypeSchema.IsSimpleType ? GetFragmentDetails(className, id) : GetItemDetails(typeName, id, objectTypeSchema.DisplayExpression, false);
        }

        private string GetTypeName(string className, Guid id)
        {
            // Here the id is written into the filter as a quoted literal instead of being passed
            // as a parameter.
            var fragmentRequestBase = new FragmentRequestBase(_schemaService.GetClassIdFromName(className), ColumnSelectOption.AllColumns) { Where = GetFilterById($"'{id}'") };
            fragmentRequestBase.Load();
            // Reads Expression-TypeCase from the first row of the first table; no row gives null.
            var value = fragmentRequestBase.DataSet.Tables[0].Rows.Cast<DataRow>().FirstOrDefault()?["Expression-TypeCase"]?.ToString();
            // A type case that does not parse as a Guid gives null, which GetObjectDetails turns
            // into an empty result.
            return Guid.TryParse(value, out var guid) ? _schemaService.GetTypeNameById(guid) : null;
        }
    }
}
