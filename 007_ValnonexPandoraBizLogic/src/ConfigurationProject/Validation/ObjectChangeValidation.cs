/*
 * Checks one object change of a configuration project before it is accepted, returning a result
 * with a validity flag and a localized message. A change needs a schema name whose type exists and
 * is neither a layout widget nor a workflow type. The operation then decides the checks: add and
 * update check ids, then that the objects exist in the database, then the JSON data items. Delete
 * checks ids only. Each step reports through an out message, and validity is derived from whether
 * that message is blank.
 */
using JetBrains.Annotations;
using Valnonex.Pandora.Contracts.ConfigurationProject;
using Valnonex.Persistence.Contracts;
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject.Validation
{
    public class ObjectChangeValidation
    {
        private readonly ISchemaService _schemaService;
        private readonly IDbProvider _dbProvider;
        private const int PropertyType = 1;
        private const int FragmentType = 20;
        private const string TypeKey = "Type";
        private const string IdKey = "Id";
        private const string DataKey = "Data";
        private const string DataItemsKey = "DataItems";

        public ObjectChangeValidation([NotNull] ISchemaService schemaService, [NotNull] IDbProvider dbProvider)
        {
            _schemaService = schemaService;
            _dbProvider = dbProvider;
        }

        public ConfigurationProjectValidationResult Validate(ConfigurationProjectChange change)
        {
            // Starts invalid; a null change returns this result with no message set.
            var result = new ConfigurationProjectValidationResult
            {
                IsValid = false
            };

            if (change != null)
            {
                if (!string.IsNullOrWhiteSpace(change.SchemaName) && _schemaService.TypeExists(change.SchemaName))
                {
                    // Layout widget and workflow types are matched by the schema type's id and
                    // rejected before the operation is examined.
                    if (LayoutChangeValidation.SupportedWidgetTypes.Contains(_schemaService.GetTypeIdByName(change.SchemaName)))
                    {
                        result.ErrorMessage = string.Format(ConfigurationProjectValidation.GetString("ObjectChangeLayoutObjectsAreNotSupported"), change.SchemaName);
                        return result;                       
                    }
                    else if(WorkflowChangeValidation.SupportedTypes.Contains(_schemaService.GetTypeIdByName(change.SchemaName)))
                    {
                        result.ErrorMessage = string.Format(ConfigurationProjectValidation.GetString("ObjectChangeWorkflowObjectsAreNotSupported"), change.SchemaName);
                        return result;
                    }

                    // An operation value outside Add, Update and Delete yields an invalid result
                    // with its own message.
                    switch ((ConfigurationProjectChangeOperation)change.Operation)
                    {
                        case ConfigurationProjectChangeOperation.Add:
                            return ValidateAdd(change);
                        case ConfigurationProjectChangeOperation.Update:
                            return ValidateUpdate(change);
                        case ConfigurationProjectChangeOperation.Delete:
                            return ValidateDelete(change);
                        default:
                            return new ConfigurationProjectValidationResult
                            {
                                IsValid = false,
                                ErrorMessage = ConfigurationProjectValidation.GetString("ObjectChangeOperationNotDefined")
                            };

                    }
                }

                // Reached only when the schema name is blank or its type does not exist.
                result.ErrorMessage = ConfigurationProjectValidation.GetString("ObjectChangeSchemaNameNotDefined");
            }

            return result;
        }

        private ConfigurationProjectValidationResult ValidateAdd(ConfigurationProjectChange change)
        {
            string errorMessage;

            // Short-circuits: a failed id check skips the database lookup, and data items are
            // checked only when the objects exist. The data check's boolean is ignored; its
            // message alone decides validity.
            if (ValidateId(change, out errorMessage) && ValidateObjectExist(change, out errorMessage))
            {
                ValidateDataItemIsComplete(change, out errorMessage);
            }

            return new ConfigurationProjectValidationResult { ErrorMessage = errorMessage, IsValid = string.IsNullOrWhiteSpace(errorMessage) };
        }

        private ConfigurationProjectValidationResult ValidateUpdate(ConfigurationProjectChange change)
        {
            string errorMessage;

            // Same chain as add, but here the data check also requires non-empty data.
            if (ValidateId(change, out errorMessage) && ValidateObjectExist(change, out errorMessage))
            {
                ValidateDataItemIsComplete(change, out errorMessage);
            }

            var result = new ConfigurationProjectValidationResult
            {
                IsValid = string.IsNullOrWhiteSpace(errorMessage),
                ErrorMessage = errorMessage
            };

            return result;
        }

        private ConfigurationProjectValidationResult ValidateDelete(ConfigurationProjectChange change)
        {
            string errorMessage;

            // Delete neither touches the database nor parses data.
            ValidateId(change, out errorMessage);

            return new ConfigurationProjectValidationResult { ErrorMessage = errorMessage, IsValid = string.IsNullOrWhiteSpace(errorMessage) };
        }

        private bool ValidateId(ConfigurationProjectChange change, out string errorMessage)
        {
            errorMessage = string.Empty;

            // ObjectIds passes when every comma-separated, trimmed piece parses as a Guid, e.g.
            // "g1, g2"; one unparsable piece sends the check on to the single Id.
            if (!string.IsNullOrWhiteSpace(change.ObjectIds) && change.ObjectIds.Split(',').All(s => Guid.TryParse(s.Trim(), out _)))
            {
                return true;
            }

            // The single Id must be set and not Guid.Empty.
            if (change.Id != null && change.Id != Guid.Empty)
            {
                return true;
            }

            errorMessage = string.Format(ConfigurationProjectValidation.GetString("ObjectChangeIdEmpty"), change.SchemaName);

            return false;
        }

        private bool ValidateObjectExist(ConfigurationProjectChange change, out string errorMessage)
        {
            errorMessage = string.Empty;

            // ObjectIds takes precedence over Id whenever it holds at least one non-empty Guid.
            if (!string.IsNullOrWhiteSpace(change.ObjectIds) && change.ObjectIds.Split(',').Any(s => Guid.TryParse(s.Trim(), out var g) && g != Guid.Empty))
            {
                // Unparsable and empty pieces are dropped and repeats merged, so "g1, g1, g2"
                // becomes two ids and needs exactly two rows.
                var objectIds = change.ObjectIds
                    .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(s => Guid.TryParse(s.Trim(), out var parsedGuid) ? parsedGuid : Guid.Empty)
                    .Where(g => g != Guid.Empty)
                    .Distinct()
                    .ToArray();

                // Existence is checked in the type's main-class table with one query over all ids.
                var mainClassInternalName = _schemaService.GetType(change.SchemaName).MainClass.InternalName;

                // Passes only when every distinct id has a row.
                if(_dbProvider.GetData(mainClassInternalName, "ID", "ID in (@ids)", ("@ids", objectIds)).Rows.Count == objectIds.Length)
                {
                    return true;
                }

                errorMessage = string.Format(ConfigurationProjectValidation.GetString("ObjectChangeUpdateOperationNotAllowed"), change.SchemaName, change.ObjectIds);

                return false;
            }

            // Falls back to the single Id when ObjectIds is blank or holds no usable Guid; a null
            // Id is looked up as Guid.Empty.
            if (ObjectExists(change.SchemaName, change.Id.GetValueOrDefault()))
            {
                return true;
            }

            errorMessage = string.Format(ConfigurationProjectValidation.GetString("ObjectChangeUpdateOperationNotAllowed"), change.SchemaName, change.Id);
            return false;
        }

        /// <summary>
        /// Builds a where clause of the form ID = '&lt;guid&gt;' from the formatted Guid.
        /// </summary>
        private bool ObjectExists(string typeName, Guid objectId) => ObjectExists(typeName, $"ID = '{objectId}'");

        private bool ObjectExists(string typeName, string whereExpression)
        {
            var typeInternalName = _schemaService.GetType(typeName).MainClass.InternalName;

            // Any returned row counts as existing.
            return _dbProvider.GetData(typeInternalName, "ID", whereExpression).Rows.Count > 0;
        }

        private bool ValidateDataItemIsComplete(ConfigurationProjectChange change, out string errorMessage)
        {
            errorMessage = string.Empty;

            var incompleteDataItemMessage = ConfigurationProjectValidation.GetString("ObjectChangeIncompleteDataItem");
            var dataEmptyMessage = ConfigurationProjectValidation.GetString("ObjectChangeDataEmpty");
            var duplicatedMessage = ConfigurationProjectValidation.GetString("ObjectChangeDuplicated");
            var isUpdateOperation = (ConfigurationProjectChangeOperation)change.Operation == ConfigurationProjectChangeOperation.Update;

            // Update requires data; an add with null data is treated as an empty array and passes
            // the item checks.
            if (isUpdateOperation && string.IsNullOrWhiteSpace(change.Data))
            {
                errorMessage = string.Format(dataEmptyMessage, change.DisplayName);

                return false;
            }

            // JArray.Parse throws when Data is not a JSON array, so malformed data surfaces as an
            // exception rather than a message.
            var arr = change.Data != null ? JArray.Parse(change.Data) : new JArray();

            if (isUpdateOperation && arr.Count == 0)
            {
                errorMessage = string.Format(dataEmptyMessage, change.DisplayName);

                return false;
            }
            // Only object elements are checked, and other array entries are skipped. An item
            // without Type counts as type 0, which no rule below checks.
            foreach (var obj in arr.OfType<JObject>())
            {
                var type = obj.TryGetValue(TypeKey, out var objType) 
                    ? objType.Value<int>() 
                    : 0;

                if (type == PropertyType)
                {
                    // A property item fails only when it has an Id that is not a non-empty Guid;
                    // an item without Id passes. The message shows its Data, or an empty string.
                    if (obj.TryGetValue(IdKey, out var id) && (!Guid.TryParse(id?.ToString(), out var guid) || guid == Guid.Empty))
                    {
                        var dataContent = obj.TryGetValue(DataKey, out var data) ? data.ToString() : string.Empty;

                        errorMessage = string.Format(incompleteDataItemMessage, dataContent);

                        return false;
                    }
                    continue;
                }

                if (type == FragmentType)
                {
                    var hasDataItems = obj.TryGetValue(DataItemsKey, out var dataItems) && dataItems is JArray { Count: > 0 };

                    if (!hasDataItems)
                    {
                        // A fragment must carry DataItems as a non-empty array; otherwise its Data
                        // is reported, or null when absent.
                        var dataContent = obj.TryGetValue(DataKey, out var data) ? data.ToString() : null;

                        errorMessage = string.Format(incompleteDataItemMessage, dataContent);

                        return false;
                    }
                }
            }

            // Items are duplicates when Type, Id text and Data text all match, e.g. two {Type:1,
            // Id:g, Data:"x"} items. The first such key is reported with its Data, or with the
            // change's display name when Data is blank.
            var duplicatedList = arr.OfType<JObject>()
                .GroupBy(obj => new
                {
                    Type = obj.TryGetValue(TypeKey, out var typeObj) ? typeObj.Value<int>() : 0,
                    Id = obj.TryGetValue(IdKey, out var idObj) ? idObj.ToString() : string.Empty,
                    Data = obj.TryGetValue(DataKey, out var dataObj) ? dataObj.ToString() : string.Empty
                })
                .Where(g => g.Count() > 1)
                .Select(g => g.Key)
                .ToList();

            if (duplicatedList.Any())
            {
                var duplicated = duplicatedList.First();
                var dataContent = string.IsNullOrWhiteSpace(duplicated.Data) ? change.DisplayName : duplicated.Data;

                errorMessage = string.Format(duplicatedMessage, dataContent);

                return false;
            }

            return true;
        }
    }
}
