/*
 * Generic create, read, update and delete for configuration items, driven by their type schema.
 * Every operation that takes a type name resolves the type first and throws on an unknown name.
 * Get loads the main fragment and related fragments, filtered by cardinality, into a JsonDataSet.
 * Add and Update check the payload tables against the type's fragments, then UpdateObject compares
 * payload rows with stored rows by ID for each fragment. It updates, deletes and adds rows, then
 * saves through the repository with a behaviour context built from the payload. Display strings
 * are loaded with one query per entity type, and access checks are passed to the access provider.
 */
using Valnonex.Common;
using Valnonex.Contracts.Common;
using Valnonex.Pandora.Contracts.Generic;
using Valnonex.Pandora.Contracts.Security.ObjectAccess;
using Valnonex.Pandora.Persistence.Contracts.Generic;
using Valnonex.Persistence.Contracts;
using Valnonex.Pandora.Contracts.Dialog;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using talnerex.SPS.DataLayer;
using talnerex.SPS.DataLayer.Schema;
using Cardinality = Valnonex.Persistence.Contracts.Cardinality;

namespace Valnonex.Pandora.BizLogic.Generic
{
    public class ObjectService : DataService, IObjectService
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly ISchemaService schemaService;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly IGenericObjectRepository genericRepository;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly IObjectAccessProvider accessProvider;

        public ObjectService(ILog logger, ISchemaService schemaService, IGenericObjectRepository genericRepository, IObjectAccessProvider accessProvider) : base(logger)
        {
            this.schemaService = schemaService;
            this.genericRepository = genericRepository;
            this.accessProvider = accessProvider;
        }

        /// <summary>
        /// Without full, only Mandatory or Optional (one-to-one) fragments are loaded. For simple
        /// types, the main class is left out of the related list.
        /// </summary>
        public JsonDataSet Get(string ciName, Guid objectId, bool full)
        {
            var typeInfo = GetType(ciName);
            var baseTableName = typeInfo.MainClass.InternalName;
            var relatedTables =
                typeInfo.RelatedClasses.Where(w => (!typeInfo.IsSimpleType || ((SchemaObjectInfo)w).InternalName != baseTableName) && (full || w.Cardinality == Cardinality.Mandatory || w.Cardinality == Cardinality.Optional))
                    .Select(s => ((SchemaObjectInfo)s).InternalName).ToArray();
            var dataSet = genericRepository.GetRepository(ciName, objectId, relatedTables).ToDataSet();
            // The type is looked up again through its id and name, and that id is passed to the
            // JsonDataSet.
            var dbTypeInfo = schemaService.GetType(schemaService.GetTypeNameById(typeInfo.Id));
            // An empty main table means the object was not found, so the method returns null
            // instead of an empty set.
            return dataSet.Tables[baseTableName].Rows.Count == 0 ? null : new JsonDataSet(dataSet, dbTypeInfo.Id, schemaService);
        }

        public void Update(string ciName, JsonDataSet objectData, bool full)
        {
            var typeInfo = GetType(ciName);
            CheckObject(typeInfo, objectData);
            var repository = genericRepository.GetRepository(ciName, objectData.Id, null);
            // A repository that reports an empty id is treated as a missing object.
            if (repository.GetId() == Guid.Empty)
            {
                throw new ArgumentException("Specified object does not exist.");
            }
            UpdateObject(repository, objectData, typeInfo, full, false);
        }

        public Guid Add(string ciName, JsonDataSet objectData)
        {
            var typeInfo = GetType(ciName);
            CheckObject(typeInfo, objectData, true);
            Guid newId;
            var id = objectData.Id;
            // ID precedence: a non-empty objectData.Id wins and is written into the first main row
            // as a Guid or a string, to match the column. Otherwise, for simple types, an ID
            // already in that row is used if it is a Guid or parses as one. Failing both, a new
            // Guid is made.
            if (typeInfo.IsSimpleType)
            {
                var dt = objectData.DataSet.Tables[typeInfo.MainClass.InternalName];
                if (!dt.Columns.Contains("ID"))
                {
                    dt.Columns.Add("ID", typeof(Guid));
                }
                if (id != Guid.Empty)
                {
                    // Assumes the main table has at least one row; Rows[0] throws on an empty
                    // table.
                    dt.Rows[0]["ID"] = dt.Columns["ID"].DataType == typeof(Guid) ? id : (object)id.ToString();
                }
                else
                {
                    object v = dt.Rows[0]["ID"];
                    // The assignment inside the comparison stores a Guid-typed value in newId, and
                    // the comparison itself is always true. A freshly added ID column holds
                    // DBNull, so it falls through to a new Guid.
                    if (v != DBNull.Value && ((v is Guid && (newId = (Guid)v) == newId) || Guid.TryParse(v.ToString(), out newId)))
                    {
                        id = newId;
                    }
                }
            }
            if (id == Guid.Empty)
            {
                id = Guid.NewGuid();
            }
            var repository = genericRepository.CreateRepository(ciName, id);
            UpdateObject(repository, objectData, typeInfo, true, true);
            // Returns the id the repository reports after the save, not the local id.
            return repository.GetId();
        }

        public void Delete(string ciName, Guid id)
        {
            // Called only for its validation, so a bad type name throws before anything is
            // deleted.
            GetType(ciName);
            if (!genericRepository.Delete(ciName, id))
            {
                throw new ArgumentException("Specified object does not exist.");
            }
        }

        public Dictionary<Guid, string> GetObjectsDisplayStrings(ObjectDescriptor[] objects)
        {
            var result = new Dictionary<Guid, string>();
            // Descriptors with an empty id or no type are skipped, and types unknown to the schema
            // service are dropped. The result holds only ids that were resolved.
            var objectsByTypeName = objects.Where(o => o.ObjectId != Guid.Empty && !string.IsNullOrEmpty(o.EntityType))
                .GroupBy(obj => obj.EntityType)
                .Where(g => schemaService.TypeExists(g.Key));
            foreach (var typeObjects in objectsByTypeName)
            {
                var displayFormat = schemaService.GetTypeDisplayExpression(typeObjects.Key);
                if (string.IsNullOrEmpty(displayFormat))
                {
                    // A type without a display expression adds no entries.
                    continue;
                }
                var simpleCi = schemaService.GetConfigurationItemByName(typeObjects.Key);
                // One query per type selects the display expression as DisplayString, with an IN
                // condition over all ids of that type.
                var displayStringsVsIds = FragmentRequestBase.SimpleLoad(simpleCi.BaseDataDefinition.ID,
                    displayFormat + " as DisplayString, ID as ObjId" ,
                    AsqlHelper.BuildInCondition("ID", typeObjects.Select(obj => obj.ObjectId)));
                foreach (DataRow row in displayStringsVsIds.Rows)
                {
                    var objectId = (Guid)row["ObjId"];
                    if (!result.ContainsKey(objectId))//For the unlikely cases when we have the same GUID in DB for multiple CIs 
                    {
                        // The first type to return an id keeps it; later duplicates are ignored.
                        result.Add(objectId, ConvertHelper.ParseString(row["DisplayString"], string.Empty));
                    }
                }
            }
            return result;
        }

        private static void CheckObject(ObjectTypeSchema typeInfo, JsonDataSet objectData, bool isNew=false)
        {
            if (objectData == null)
            {
                throw new ArgumentNullException("objectData");
            }
            // Every payload table must name one of the type's related classes. For non-simple
            // types, a table named like the main class is also accepted. With related classes A
            // and B, a payload table C throws, naming C.
            var invalidFragment = objectData.DataSet.Tables.Cast<DataTable>().Select(s => s.TableName).Where(w => typeInfo.IsSimpleType || typeInfo.MainClass.InternalName != w).FirstOrDefault(t => typeInfo.RelatedClasses.All(a => ((SchemaObjectInfo) a).InternalName != t));
            if (invalidFragment != null)
            {
                throw new ArgumentException("Fragment '" + invalidFragment + "' doesn't belong to type '" + typeInfo.InternalName + "'");
            }

            // The list is non-empty only when adding a simple type, and then the main class table
            // must be present. In every other call, nothing is checked.
            var intTables = typeInfo.RelatedClasses.Where(m => isNew && typeInfo.IsSimpleType && typeInfo.MainClass.InternalName == ((SchemaObjectInfo)m).InternalName).Select(s => ((SchemaObjectInfo) s).InternalName);
            var missingFragment = intTables.FirstOrDefault(a => !objectData.DataSet.Tables.Contains(a));
            if (missingFragment != null)
            {
                throw new ArgumentException("Missing mandatory fragment: '" + missingFragment + "'");
            }
        }

        private ObjectTypeSchema GetType(string ciName)
        {
            // A null or empty name throws ArgumentNullException; an unknown name throws
            // ArgumentException.
            if (string.IsNullOrEmpty(ciName))
            {
                throw new ArgumentNullException("ciName");
            }
            var typeInfo = schemaService.GetType(ciName);
            return typeInfo ?? throw new ArgumentException("A type with name: " + ciName + " does not exist!");
        }

        private void UpdateObject(IDynamicRepository repository, JsonDataSet objectData, ObjectTypeSchema typeInfo, bool full, bool isNew)
        {
            var typeName = typeInfo.InternalName;
            // Without full, one-to-many fragments are not touched. The main class fragment is
            // sorted first.
            var tables = typeInfo.RelatedClasses.Where(w => full || w.Cardinality == Cardinality.Mandatory || w.Cardinality == Cardinality.Optional)
                .Select(s => new { Name = ((SchemaObjectInfo)s).InternalName, IsSimpleCi = ((SchemaObjectInfo)s).InternalName == typeInfo.MainClass.InternalName, IsOneToOne = s.Cardinality == Cardinality.Mandatory || s.Cardinality == Cardinality.Optional, Cardinality = s.Cardinality }).OrderByDescending(o=>o.IsSimpleCi).ToArray();
            var dataSet = repository.ToDataSet();
            foreach (var tableInfo in tables)
            {
                var userTable = objectData.DataSet.Tables[tableInfo.Name];
                var dbTable = dataSet.Tables[tableInfo.Name];
                // A fragment missing from the payload or from storage is skipped, so leaving a
                // table out keeps its stored rows unchanged.
                if (userTable == null)
                {
                    continue;
                }
                if (dbTable == null)
                {
                    continue;
                }
                // Stored rows are keyed by their Guid ID.
                var dbRows = dbTable.Select().ToDictionary(d => (Guid)d["ID"], d => d);
                var userRows = userTable.Select()
                    .Select(s =>
                    {
                        // The ID column is added as a string the first time it is needed, so later
                        // rows find it.
                        if (!userTable.Columns.Contains("ID"))
                        {
                            userTable.Columns.Add("ID", typeof(string));
                        }
                        var strId = s["ID"].ToString();
                        // An ID given in the row wins. Otherwise the main-class row takes
                        // objectData.Id, and a one-to-one fragment reuses its stored row's ID.
                        // Anything else gets a fresh Guid. For example, an optional fragment with
                        // stored row X and a payload row without an ID takes X, so it becomes an
                        // update, not a delete plus an add.
                        var id = tableInfo.IsSimpleCi && objectData.Id != Guid.Empty ? objectData.Id : tableInfo.IsOneToOne && dbTable.Rows.Count > 0 ? (Guid)dbTable.Rows[0]["ID"] : Guid.NewGuid();
                        // A non-Guid string throws FormatException here. Two payload rows with the
                        // same ID make ToDictionary throw.
                        var newId = !string.IsNullOrEmpty(strId) ? new Guid(strId) : id;
                        s["ID"] = newId;
                        return new { id = newId, row = s };

                    })
                    .ToDictionary(d => d.id, d => d.row);
                // IDs found on both sides are updated, IDs only in storage are deleted, and IDs
                // only in the payload are added. Stored {1,2} against payload {2,3} updates 2,
                // deletes 1 and adds 3.
                var updatingIds = dbRows.Keys.Intersect(userRows.Keys).ToArray();
                var updateRows = updatingIds.Select(s => new { dbRow = dbRows[s], userRow = userRows[s], Id = s }).ToList();
                updateRows.ForEach(row => UpdateRow(row.dbRow, row.userRow));
                var deleteRows = dbRows.Keys.Except(updatingIds).Select(s => dbRows[s]).ToList();
                deleteRows.ForEach(f => f.Delete());
                var addRows = userRows.Keys.Except(updatingIds).Select(s => userRows[s]).ToList();
                // For an existing object, a one-to-one fragment whose one stored row has no match
                // is checked. A single new row means its ID changed, which is rejected. No new row
                // on a Mandatory fragment means a deletion, which is also rejected. The throw
                // comes before repository.Update.
                if (!isNew && tableInfo.IsOneToOne && updatingIds.Length == 0)
                {
                    if (deleteRows.Count == 1)
                    {
                        if (addRows.Count == 1)
                        {
                            throw new ArgumentException("Cannot change Fragment ID for Data Definition '" + tableInfo.Name + "'");
                        }
                        if (tableInfo.Cardinality == Cardinality.Mandatory)
                        {
                            throw new ArgumentException("Cannot delete mandatory Fragment for Data Definition '" + tableInfo.Name + "'");
                        }
                    }
                }
                if (addRows.Count > 0)
                {
                    // The timestamp column is removed from the payload before rows are copied, and
                    // AddRow also skips it.
                    if (userTable.Columns.Contains(TimestampFieldName))
                    {
                        userTable.Columns.Remove(TimestampFieldName);
                    }

                    var typeColumnNameOld = "UsedInType" + typeName;
                    // The owner column is "UsedInType" plus the type name if storage has it, then
                    // plain "UsedInType", or none. It is added to the payload table so AddRow can
                    // write the object id into it.
                    var typeColumnName = dbTable.Columns.Contains(typeColumnNameOld) ? typeColumnNameOld : dbTable.Columns.Contains("UsedInType") ? "UsedInType" : null;
                    if (typeColumnName!=null && !userTable.Columns.Contains(typeColumnName))
                    {
                        userTable.Columns.Add(typeColumnName, typeof(string));
                    }
                    var objectId = repository.GetId().ToString();
                    addRows.ForEach(row => AddRow(row, dbTable, typeColumnName, objectId));
                }
            }
            // The context and the IgnoreBehaviours flag are set before Update, so the save runs
            // with them.
            repository.SetContext(CreateContext(objectData), objectData.IgnoreBehaviours);
            repository.Update();
        }

        private static BehaviorActionContext CreateContext(JsonDataSet data)
        {
            // DialogId is converted to a Guid, falling back to Guid.Empty. The whole context JSON
            // is passed as a string.
            var dialogId = ConvertType(data.Context["DialogId"], typeof(Guid));
            return new DialogActionContext(ConvertHelper.ParseGuid(dialogId, Guid.Empty), data.Context.ToString())
            {

                Context = data.Context.TryGetValue("Context", out var property) ? (from jToken in property
                    let dialogProperty = jToken as JProperty
                    where dialogProperty?.Value is JValue
                    select dialogProperty).ToDictionary(d => d.Name, d => (object)d.Value)
                    : new Dictionary<string, object>()
            };
        }

        private static void AddRow(DataRow row, DataTable table, string typeColumnName, string objectId)
        {
            // The object id is written to the payload row first, so the copy below carries it into
            // the new row. Only columns present in both tables are copied and converted to the
            // stored column type. Other columns keep the table defaults.
            var newRow = table.NewRow();
            if (typeColumnName != null)
            {
                row[typeColumnName] = objectId;
            }
            foreach (DataColumn col in table.Columns)
            {
                if (col.ColumnName == TimestampFieldName)
                {
                    continue;
                }
                var val = row.Table.Columns.Contains(col.ColumnName) ? row[col.ColumnName] : null;
                if (val != null)
                {
                    newRow[col] = ConvertType(val, col.DataType);
                }
            }
            table.Rows.Add(newRow);
        }

        public CheckAccessResult[] CheckAccess(Guid userObjectId, CheckAccessObject[] checkAccessObjects)
        {
            // Passed straight to the access provider.
            return accessProvider.CheckAccess(userObjectId, checkAccessObjects);
        }
    }
}
