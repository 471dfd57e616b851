/*
 * Checks a single configuration-item change before it is applied, and returns a result whose
 * IsValid is true only when no error message was set. Validate rejects null changes and blank
 * schema names, then dispatches on the operation to ValidateAdd, ValidateUpdate or ValidateDelete.
 * An update that is not a full export carries a JSON array of change items in Data, and
 * ValidateChangeItem checks each one until the first failure. The schema service answers every
 * question about whether a type or class exists. SchemaPropertiesExtensions reads bit flags out of
 * an item's Details value for the property check.
 */
using System;
using System.Linq;
using Valnonex.Common.Json;
using Valnonex.Pandora.Contracts.ConfigurationProject;
using Valnonex.Persistence.Contracts;

// ReSharper disable once CheckNamespace
namespace Valnonex.Pandora.BizLogic.ConfigurationProject.Validation
{
    //ReSharper disable once InconsistentNaming
    public class ConfigurationItemChangeValidation
    {
        #region Constants

        /// <summary>
        /// Source of every type and class lookup; supplied once by the constructor and readonly
        /// afterwards.
        /// </summary>
        private readonly ISchemaService _schemaService;

        #endregion Constants

        #region Methods

        public ConfigurationItemChangeValidation(ISchemaService schemaService)
        {
            _schemaService = schemaService;
        }

        public ConfigurationProjectValidationResult Validate(ConfigurationProjectChange change)
        {
            // Starts invalid, so the null-change return below reports failure with no error
            // message.
            var result = new ConfigurationProjectValidationResult {IsValid = false};

            if (change == null)
                return result;

            if (string.IsNullOrWhiteSpace(change.SchemaName))
            {
                result.ErrorMessage = ConfigurationProjectValidation.GetString("CISchemaNameNotDefined");
                return result;
            }

            // Any operation value other than Add, Update or Delete, including a numeric value
            // outside the enum, falls to the default branch.
            var operation = (ConfigurationProjectChangeOperation)change.Operation;
            switch (operation)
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
                        ErrorMessage = ConfigurationProjectValidation.GetString("SchemaChangeOperationNotDefined")
                    };
            }
        }

        #region Internal methods

        #region Validate methods

        /// <summary>
        /// Requires a non-empty Id and an existing type for the schema name. The Id check comes
        /// first, so a change with both problems reports only the missing Id.
        /// </summary>
        private ConfigurationProjectValidationResult ValidateAdd(ConfigurationProjectChange change)
        {
            var result = new ConfigurationProjectValidationResult { IsValid = false };

            if (!string.IsNullOrWhiteSpace(change.SchemaName))
            {
                if (change.Id == null || change.Id == Guid.Empty)
                {
                    result.ErrorMessage = string.Format(ConfigurationProjectValidation.GetString("CIAddOperationCIIdEmpty"), change.SchemaName);
                }
                else if (!_schemaService.TypeExists(change.SchemaName))
                {
                    result.ErrorMessage = string.Format(ConfigurationProjectValidation.GetString("CIAddOperationCIDoesntExist"), change.SchemaName);
                }
            }
            // Validity is derived from the message rather than set in each branch, so a message
            // left unset means success.
            result.IsValid = string.IsNullOrWhiteSpace(result.ErrorMessage);
            return result;
        }

        /// <summary>
        /// Adds item checks to the Add rules. An update that is not a full export must list at
        /// least one change item, and every item must pass ValidateChangeItem.
        /// </summary>
        private ConfigurationProjectValidationResult ValidateUpdate(ConfigurationProjectChange change)
        {
            var result = new ConfigurationProjectValidationResult { IsValid = false };
            if (!string.IsNullOrWhiteSpace(change?.SchemaName))
            {
                if (change.Id != null && change.Id != Guid.Empty)
                {
                    if (_schemaService.TypeExists(change.SchemaName))
                    {
                        // A full export needs no item list, so Data is not parsed at all.
                        if (change.FullExport)
                        {
                            result.IsValid = true;
                            return result;
                        }

                        // Missing Data and JSON that deserializes to null both become an empty
                        // array, which is reported as an update with no changes.
                        var items = string.IsNullOrEmpty(change.Data)
                            ? Array.Empty<ConfigurationProjectChangeItem>()
                            : change.Data.FromJson<ConfigurationProjectChangeItem[]>() ?? Array.Empty<ConfigurationProjectChangeItem>();

                        if (items.Length == 0)
                        {
                            result.ErrorMessage = string.Format(ConfigurationProjectValidation.GetString("CIUpdateNoChanges"), change.SchemaName);
                        }
                        
                        // Each item's result replaces the running result, so the returned message
                        // is the first failing item's. For items [valid, invalid, valid] the loop
                        // stops at the second and never checks the third.
                        foreach (var item in items)
                        {
                            result = ValidateChangeItem(change.SchemaName, item);
                            if(!result.IsValid)
                                break;
                        }
                    }
                    else
                    {
                        result.ErrorMessage = string.Format(ConfigurationProjectValidation.GetString("CIUpdateOperationCIDoesntExist"), change.SchemaName);
                    }
                }
                else
                {
                    result.ErrorMessage = string.Format(ConfigurationProjectValidation.GetString("CIUpdateOperationCIIdEmpty"), change.SchemaName);
                }
            }

            result.IsValid = string.IsNullOrWhiteSpace(result.ErrorMessage);
            return result;
        }
        
        /// <summary>
        /// Checks one item of an update against the CI type named by ci. An added relation must
        /// name an existing class that the CI type uses, and a deleted relation needs a class name
        /// and an Id. An attribute-property item needs Details carrying the C flag. Other item
        /// types, and relation operations other than Add and Delete, leave no message and so count
        /// as valid.
        /// </summary>
        private ConfigurationProjectValidationResult ValidateChangeItem(string ci, ConfigurationProjectChangeItem item)
        {
            var result = new ConfigurationProjectValidationResult();

            var type = (ConfigurationProjectChangeAffectedArtifactType)item.Type;
            var op = (ConfigurationProjectChangeOperation)item.Operation;
            switch (type)
            {
                case ConfigurationProjectChangeAffectedArtifactType.Relation:
                    if (op == ConfigurationProjectChangeOperation.Add)
                    {
                        if (!_schemaService.ClassExists(item.Data))
                        {
                            result.ErrorMessage = string.Format(ConfigurationProjectValidation.GetString("CIUpdateAddOperationDDDoesntExist"), item.Data,
                                ci);
                            break;
                        }

                        // Passes only when the type id resolved from ci is among the type ids
                        // returned for the class named in item.Data.
                        if (!_schemaService.ClassExists(item.Data) || !_schemaService.ClassUsedInTypes(item.Data).Contains(_schemaService.GetTypeIdByName(ci)))
                        {
                            result.ErrorMessage = string.Format(ConfigurationProjectValidation.GetString("CIUpdateAddDDIsNotPartOfCi"), ci, item.Data);
                            break;
                        }
                    }
                    else if (op == ConfigurationProjectChangeOperation.Delete)
                    {
                        if (string.IsNullOrWhiteSpace(item.Data))
                        {
                            result.ErrorMessage = string.Format(ConfigurationProjectValidation.GetString("CIUpdateDeleteDDNameEmpty"), ci);
                            break;
                        }

                        if (item.Id == null || item.Id == Guid.Empty)
                        {
                            result.ErrorMessage = string.Format(ConfigurationProjectValidation.GetString("CIUpdateDeleteDDIdEmpty"), ci);
                        }
                    }
                    break;
                case ConfigurationProjectChangeAffectedArtifactType.AttributeProperty:
                    // Details is nullable; without a value there is no property kind to test.
                    if (!item.Details.HasValue)
                    {
                        result.ErrorMessage = string.Format(ConfigurationProjectValidation.GetString("CIUpdateUpdatePropertyEmpty"), ci);
                        break;
                    }

                    // Only the C bit decides: Details of C alone (4) or D|C (6) passes, while A
                    // alone (1) fails.
                    var property = (ConfigurationProjectChangeOperationDetails)item.Details.Value;
                    if (!property.IsCiProperty())
                    {
                        result.ErrorMessage = string.Format(ConfigurationProjectValidation.GetString("CIUpdatePropertyNotValid"), ci, item.Data);
                    }
                    break;
            }

            result.IsValid = string.IsNullOrWhiteSpace(result.ErrorMessage);
            return result;
        }

        /// <summary>
        /// Checks only the Id. A delete neither looks up the schema type nor reads Data, which is
        /// why no schema service is needed.
        /// </summary>
        private static ConfigurationProjectValidationResult ValidateDelete(ConfigurationProjectChange change)
        {
            var result = new ConfigurationProjectValidationResult { IsValid = false };
            if (change.Id == null || change.Id == Guid.Empty)
            {
                result.ErrorMessage = string.Format(ConfigurationProjectValidation.GetString("CIDeleteOperationCIIdEmpty"), change.SchemaName);
            }
            result.IsValid = string.IsNullOrWhiteSpace(result.ErrorMessage);
            return result;
        }

        #endregion Validate methods

        #endregion Internal methods

        #endregion Methods
    }


    #region SchemaProperties

    /// <summary>
    /// Tests single bits of a ConfigurationProjectChangeOperationDetails value by casting
    /// PropertyFlags to that type, so the two enums are read as sharing these bit positions.
    /// </summary>
    internal static class SchemaPropertiesExtensions
    {
        [Flags]
        internal enum PropertyFlags
        {
            A = 1 << 0,
            D = 1 << 1,
            C = 1 << 2, // CI Multi Reference
            R = 1 << 3, // Relation Properties
            /// <summary>
            /// Masks applied before HasFlag: ADC is 7, AR is 9 and DC is 6.
            /// </summary>
            ADC = A | D | C,
            AR = A | R,
            DC = D | C,
        }

        /// <summary>
        /// Masks with ADC, then tests A. Details of A|R (9) gives 9 &amp; 7 = 1, which has A, so
        /// the result is true; D|C (6) gives 6, so the result is false.
        /// </summary>
        public static bool IsAttributeProperty(this ConfigurationProjectChangeOperationDetails property)
        {
            return (property & (ConfigurationProjectChangeOperationDetails) PropertyFlags.ADC).HasFlag((ConfigurationProjectChangeOperationDetails) PropertyFlags.A);
        }

        public static bool IsCiProperty(this ConfigurationProjectChangeOperationDetails property)
        {
            return (property & (ConfigurationProjectChangeOperationDetails) PropertyFlags.DC).HasFlag((ConfigurationProjectChangeOperationDetails) PropertyFlags.C);
        }

        public static bool IsDdProperty(this ConfigurationProjectChangeOperationDetails property)
        {
            return (property & (ConfigurationProjectChangeOperationDetails) PropertyFlags.DC).HasFlag((ConfigurationProjectChangeOperationDetails) PropertyFlags.D);
        }

        /// <summary>
        /// Masks with AR, then tests R. A|R (9) &amp; 9 = 9 has R, so true; D (2) &amp; 9 = 0, so
        /// false.
        /// </summary>
        public static bool IsRelationProperty(this ConfigurationProjectChangeOperationDetails property)
        {
            return (property & (ConfigurationProjectChangeOperationDetails) PropertyFlags.AR).HasFlag((ConfigurationProjectChangeOperationDetails) PropertyFlags.R);
        }
    }

    #endregion
}
