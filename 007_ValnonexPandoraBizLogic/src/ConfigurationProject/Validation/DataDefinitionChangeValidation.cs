/*
 * Validates a single data definition change according to its operation. An add must carry an ID
 * and name a class or pickup that the schema service already knows. A delete must carry an ID. An
 * update must name an existing class or pickup and carry a JSON list of item changes. Each item is
 * checked against the class schema, and fragment items against the data table named after the data
 * definition, through the database provider. Checks only set an error message, and each method
 * derives IsValid from whether that message is blank.
 */
using System;
using System.Linq;
using Valnonex.Common.Json;
using Valnonex.Pandora.Contracts.ConfigurationProject;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject.Validation
{
    public class DataDefinitionChangeValidation
    {
        private readonly ISchemaService _schemaService;
        private readonly IDbProvider _dbProvider;

        public DataDefinitionChangeValidation(ISchemaService schemaService, IDbProvider dbProvider)
        {
            _schemaService = schemaService;
            _dbProvider = dbProvider;
        }

        /// <summary>
        /// A null change returns invalid with no message, and a blank SchemaName is rejected before
        /// any operation-specific check runs.
        /// </summary>
        public ConfigurationProjectValidationResult Validate(ConfigurationProjectChange change)
        {
            var result = new ConfigurationProjectValidationResult {IsValid = false};
            if (change == null)
            {
                return result;
            }
            
            if (string.IsNullOrWhiteSpace(change.SchemaName)) 
            {
                result.ErrorMessage = ConfigurationProjectValidation.GetString("DDSchemaNameNotDefined");
                return result;
            }
            
            // The operation value is narrowed to a byte before the enum cast; any value other than
            // Add, Update or Delete gets the not-defined message.
            var operation = (ConfigurationProjectChangeOperation)(byte)change.Operation;
            var operationResult = operation switch
            {
                ConfigurationProjectChangeOperation.Add => ValidateAdd(change),
                ConfigurationProjectChangeOperation.Update => ValidateUpdate(change),
                ConfigurationProjectChangeOperation.Delete => ValidateDelete(change),
                _ => new ConfigurationProjectValidationResult {IsValid = false, ErrorMessage = ConfigurationProjectValidation.GetString("SchemaChangeOperationNotDefined")}
            };

            return operationResult;
        }

        private ConfigurationProjectValidationResult ValidateAdd(ConfigurationProjectChange change)
        {
            var result = new ConfigurationProjectValidationResult {IsValid = false};
            if (!string.IsNullOrWhiteSpace(change.SchemaName))
            {
                // Both a null Id and Guid.Empty count as missing.
                if (change.Id == null || change.Id == Guid.Empty)
                {
                    result.ErrorMessage = string.Format(ConfigurationProjectValidation.GetString("DDAddOperationDDIdEmpty"), change.SchemaName);
                }
                else if(!_schemaService.ClassExists(change.SchemaName) && !_schemaService.PickupExists(change.SchemaName))
                {
                    result.ErrorMessage = string.Format(ConfigurationProjectValidation.GetString("DDAddOperationDDNameDoesntExist"), change.SchemaName);
                }
            }
            // An Add passes only when the ID is set and the name exists as either a class or a
            // pickup; validity is decided solely by the absence of an error message.
            result.IsValid = string.IsNullOrWhiteSpace(result.ErrorMessage);
            return result;
        }

        private ConfigurationProjectValidationResult ValidateUpdate(ConfigurationProjectChange change)
        {
            var result = new ConfigurationProjectValidationResult {IsValid = false};
            if (change != null && !string.IsNullOrWhiteSpace(change.SchemaName))
            {
                // The data definition may be a class or a pickup; if it is neither, the else
                // branch sets the does-not-exist message.
                if (_schemaService.ClassExists(change.SchemaName) || _schemaService.PickupExists(change.SchemaName))
                {
                    // A full export is accepted as soon as the definition exists, without reading
                    // Data.
                    if (change.FullExport)
                    {
                        result.IsValid = true;
                        return result;
                    }
                    
                    // Data holds a JSON array of item changes; a null or empty string, or JSON
                    // that deserializes to null, becomes an empty array and leads to the
                    // no-changes message.
                    var itemChanges = string.IsNullOrEmpty(change.Data) ? Array.Empty<ConfigurationProjectChangeItem>() : change.Data.FromJson<ConfigurationProjectChangeItem[]>() ?? Array.Empty<ConfigurationProjectChangeItem>();
                    if (itemChanges.Length == 0)
                    {
                        result.ErrorMessage = string.Format(ConfigurationProjectValidation.GetString("DDUpdateNoChanges"), change.SchemaName);
                    }

                    // Each item result replaces the current one, and the loop stops at the first
                    // failure. For example, with three items where the second fails, its message
                    // is returned and the third is never checked. With an empty array the loop
                    // does not run, so the no-changes message is kept.
                    foreach (var item in itemChanges)
                    {
                        result = ValidateChangeItem(change.SchemaName, item);
                        if (!result.IsValid)
                        {
                            break;
                        }
                    }
                }
                else
                {
                    result.ErrorMessage = string.Format(ConfigurationProjectValidation.GetString("DDUpdateDDDoesntExist"), change.SchemaName);
                }
            }
            // IsValid is recomputed from whichever message the path above left in place.
            result.IsValid = string.IsNullOrWhiteSpace(result.ErrorMessage);
            return result;
        }

        /// <summary>
        /// Checks one item change of an update against the data definition named by dataDefinition.
        /// Each case sets at most one message, and the item is valid when none was set.
        /// </summary>
        private ConfigurationProjectValidationResult ValidateChangeItem(string dataDefinition, ConfigurationProjectChangeItem item)
        {
            var result = new ConfigurationProjectValidationResult {IsValid = false};
            var itemType = (ConfigurationProjectChangeAffectedArtifactType) item.Type;
            var itemOperation = (ConfigurationProjectChangeOperation) item.Operation;
            switch (itemType)
            {
                // Object items are refused whatever their operation; the message reports that
                // operation.
                case ConfigurationProjectChangeAffectedArtifactType.Object:
                    result.ErrorMessage = string.Format(ConfigurationProjectValidation.GetString("DDUpdateNotAllowedOperation"), itemOperation);
                    break;
                case ConfigurationProjectChangeAffectedArtifactType.Class:
                    // Class items must carry Details whose value, cast to operation details, is
                    // accepted by IsDdProperty.
                    if (item.Details == null)
                    {
                        result.ErrorMessage = string.Format(ConfigurationProjectValidation.GetString("DDUpdateUpdatePropertyEmpty"), dataDefinition);
                    }
                    else
                    {
                        var classProperties = (ConfigurationProjectChangeOperationDetails) item.Details.Value;
                        if (!classProperties.IsDdProperty())
                        {
                            result.ErrorMessage = string.Format(ConfigurationProjectValidation.GetString("DDUpdatePropertyNotValid"), dataDefinition);
                        }
                    }

                    break;

                case ConfigurationProjectChangeAffectedArtifactType.Attribute:
                    // Attribute items need a non-blank Data and an Id that is neither null nor
                    // Guid.Empty before any lookup; an Add needs nothing more.
                    if (string.IsNullOrWhiteSpace(item.Data))
                    {
                        result.ErrorMessage = string.Format(ConfigurationProjectValidation.GetString("DDUpdateAttributeNameEmpty"), dataDefinition);
                    }
                    else if (item.Id == null || item.Id == Guid.Empty)
                    {
                        result.ErrorMessage = string.Format(ConfigurationProjectValidation.GetString("DDUpdateAttributeIdEmpty"), dataDefinition);
                    }
                    else if (itemOperation != ConfigurationProjectChangeOperation.Add) // delete + update
                    {
                        // Any operation other than Add looks the attribute up by Id in the class
                        // schema; a null schema or attribute list also ends in the does-not-exist
                        // message.
                        var ddSchema = _schemaService.GetClass(dataDefinition);
                        var attribute = ddSchema?.Attributes?.FirstOrDefault(attr => attr.Id == item.Id);
                        if (attribute == null)
                        {
                            result.ErrorMessage = string.Format(ConfigurationProjectValidation.GetString("DDUpdateAttributeDoesntExist"), dataDefinition, item.DisplayName);
                        }
                        else if (itemOperation == ConfigurationProjectChangeOperation.Update)
                        {
                            // Only an Update also requires Details that IsAttributeProperty
                            // accepts; a Delete passes once the attribute exists.
                            if (item.Details == null)
                            {
                                result.ErrorMessage = string.Format(ConfigurationProjectValidation.GetString("DDUpdateAttributePropertyEmpty"), dataDefinition);
                            }
                            else
                            {
                                var attributeProperties = (ConfigurationProjectChangeOperationDetails) item.Details.Value;
                                if (!attributeProperties.IsAttributeProperty())
                                {
                                    result.ErrorMessage = string.Format(ConfigurationProjectValidation.GetString("DDUpdateAttributePropertyNotExist"), dataDefinition);
                                }
                            }
                        }
                    }

                    break;
                // Relations follow the attribute rules, except that a non-Add relation only has to
                // exist by Id in the class schema, and no Details are checked.
                case ConfigurationProjectChangeAffectedArtifactType.Relation:
                    if (string.IsNullOrWhiteSpace(item.Data))
                    {
                        result.ErrorMessage = string.Format(ConfigurationProjectValidation.GetString("DDUpdateRelationNameEmpty"), dataDefinition);
                    }
                    else if (item.Id == null || item.Id == Guid.Empty)
                    {
                        result.ErrorMessage = string.Format(ConfigurationProjectValidation.GetString("DDUpdateRelationIdEmpty"), dataDefinition);
                    }
                    else if (itemOperation != ConfigurationProjectChangeOperation.Add) // delete + update
                    {
                        var ddSchema = _schemaService.GetClass(dataDefinition);
                        var relationship = ddSchema?.Relations?.Where(rel => rel.Id == item.Id).FirstOrDefault();
                        if (relationship == null)
                        {
                            result.ErrorMessage = string.Format(ConfigurationProjectValidation.GetString("DDUpdateRelationDoesntExist"), dataDefinition, item.DisplayName);
                        }
                    }
                    break;
                case ConfigurationProjectChangeAffectedArtifactType.Fragment:
                    if (string.IsNullOrWhiteSpace(item.Data))
                    {
                        result.ErrorMessage = string.Format(ConfigurationProjectValidation.GetString("DDUpdateFragmentDisplayNameEmpty"), dataDefinition);
                    }
                    else if (item.Id == null || item.Id == Guid.Empty)
                    {
                        result.ErrorMessage = string.Format(ConfigurationProjectValidation.GetString("DDUpdateFragmentIDEmpty"), dataDefinition, item.Data);
                    }
                    else if (itemOperation != ConfigurationProjectChangeOperation.Add && !PickupDataExists(dataDefinition, item.Id.GetValueOrDefault())) // delete + update
                    {
                        // Fragment items other than Add must match an existing row, found by Id in
                        // the table named after the data definition; an Add skips the database
                        // query.
                        result.ErrorMessage = string.Format(ConfigurationProjectValidation.GetString("DDUpdateFragmentDataNotExist"), dataDefinition, item.Data, item.Id);
                    }
                    break;
            }

            result.IsValid = string.IsNullOrWhiteSpace(result.ErrorMessage);
            return result;
        }

        private static ConfigurationProjectValidationResult ValidateDelete(ConfigurationProjectChange change)
        {
            var result = new ConfigurationProjectValidationResult {IsValid = false};
            // Delete only requires a non-empty Id and does not check that the data definition
            // exists, so this method needs no instance state.
            if (change.Id == null || change.Id == Guid.Empty)
            {
                result.ErrorMessage = string.Format(ConfigurationProjectValidation.GetString("DDDeleteOperationDDIdEmpty"), change.SchemaName);
            }

            result.IsValid = string.IsNullOrWhiteSpace(result.ErrorMessage);
            return result;
        }

        /// <summary>
        /// Derived classes can replace this lookup. The Guid is written in its default hyphenated
        /// form inside quotes, giving a filter such as ID = 'xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx'.
        /// </summary>
        protected virtual bool PickupDataExists(string dataTable, Guid id)
        {
            return ObjectExists(dataTable, $"ID = '{id}'");
        }
        
        private bool ObjectExists(string dataTable, string whereExpression)
        {
            // Requests only the ID column of the rows in dataTable that match the expression, and
            // reports whether at least one row came back.
            return _dbProvider.GetData(dataTable, "ID", whereExpression).Rows.Count > 0;
        }
    }
}
