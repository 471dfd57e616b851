/*
 * Validates a single configuration-project change for the workflow component type. Validate
 * accepts only a change whose schema name equals WorkflowType, ignoring case, and whose type the
 * schema service knows, then dispatches on the operation. Adds and deletes are always rejected.
 * Updates pass only if a record with the change's ID exists in the type's main class table. Any
 * other operation is rejected.
 */
using System;
using System.Data;
using Valnonex.Persistence.Contracts;
using Valnonex.Pandora.Contracts.ConfigurationProject;
using Valnonex.Pandora.Resources.ConfigurationProject;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject.Validation
{
    public class WorkflowChangeValidation
    {
        public static readonly Guid[] SupportedTypes = { new Guid("b11c6ae9-3d91-e111-489e-6cf049029115") };
        private const string WorkflowType = "PLSLXamlComponentType";

        private readonly ISchemaService _schemaService;
        private readonly IDbProvider _dbProvider;

        public WorkflowChangeValidation(ISchemaService schemaService, IDbProvider dbProvider)
        {
            _schemaService = schemaService;
            _dbProvider = dbProvider;
        }

        /// <summary>
        /// Validates the workflow change.
        /// </summary>
        /// <param name="change">The change.</param>
        public ConfigurationProjectValidationResult Validate(ConfigurationProjectChange change)
        {
            // The result starts invalid, so a null change returns invalid with no error message,
            // and a change failing the schema test leaves with the schema-name message.
            var result = new ConfigurationProjectValidationResult { IsValid = false };

            if (change != null)
            {
                // The case-insensitive compare runs before TypeExists, so the schema service is
                // asked only about names equal to WorkflowType.
                if (!string.IsNullOrWhiteSpace(change.SchemaName) &&
                    string.Compare(change.SchemaName, WorkflowType, StringComparison.InvariantCultureIgnoreCase) == 0 &&
                    _schemaService.TypeExists(change.SchemaName))
                {
                    switch ((ConfigurationProjectChangeOperation) change.Operation)
                    {
                        case ConfigurationProjectChangeOperation.Add:
                            // Add and Delete never inspect the change: their validators return a
                            // fixed invalid result with their own message.
                            return ValidateAdd();

                        case ConfigurationProjectChangeOperation.Update:
                            return ValidateUpdate(change);

                        case ConfigurationProjectChangeOperation.Delete:
                            return ValidateDelete();

                        // Operation values other than Add, Update and Delete end here.
                        default:
                            return new ConfigurationProjectValidationResult
                                       {
                                           IsValid = false,
                                           ErrorMessage = ConfigurationProjectValidation.GetString("WorkflowChangeOperationNotDefined")
                                       };
                    }
                }
                result.ErrorMessage = ConfigurationProjectValidation.GetString("WorkflowChangeSchemaNameNotDefined");
            }

            return result;
        }

        /// <summary>
        /// Validates the workflow add.
        /// </summary>
        private static ConfigurationProjectValidationResult ValidateAdd()
        {
            var result = new ConfigurationProjectValidationResult
                         {
                             IsValid = false,
                             ErrorMessage = ConfigurationProjectValidation.GetString("WorkflowChangeAddOperationNotAllowed")
                         };

            return result;
        }

        /// <summary>
        /// Validates the workflow update.
        /// </summary>
        /// <param name="change">The change.</param>
        private ConfigurationProjectValidationResult ValidateUpdate(ConfigurationProjectChange change)
        {
            var result = new ConfigurationProjectValidationResult { IsValid = false };

            if (change != null)
            {
                // A missing Id is looked up as Guid.Empty, and the same value goes into the
                // WorkflowNotExist message together with the schema name.
                if (!ObjectExists(change.SchemaName, change.Id ?? Guid.Empty))
                {
                    result.ErrorMessage = string.Format(ConfigurationProjectValidation.GetString("WorkflowNotExist"), change.SchemaName, change.Id ?? Guid.Empty);
                }
            }
            // Validity is derived from the message alone, so the result is valid exactly when the
            // lookup found a row.
            result.IsValid = string.IsNullOrWhiteSpace(result.ErrorMessage);

            return result;
        }

        /// <summary>
        /// Validates the workflow delete.
        /// </summary>
        private static ConfigurationProjectValidationResult ValidateDelete()
        {
            var result = new ConfigurationProjectValidationResult
                         {
                             IsValid = false,
                             ErrorMessage = ConfigurationProjectValidation.GetString("WorkflowChangeDeleteOperationNotAllowed")
                         };
            return result;
        }

        /// <summary>
        /// Checks whether the object exists.
        /// </summary>
        /// <param name="typeName">Name of the type.</param>
        /// <param name="objectId">The object unique identifier.</param>
        protected virtual bool ObjectExists(string typeName, Guid objectId)
        {
            // Turns the id into an ID equality filter in the Guid's default hyphenated form.
            // Because this overload is protected virtual, a derived class can replace the lookup
            // that ValidateUpdate relies on.
            return ObjectExists(typeName, string.Format("ID = '{0}'", objectId));
        }

        /// <summary>
        /// Checks whether an object matching the where expression exists.
        /// </summary>
        /// <param name="typeName">Name of the type.</param>
        /// <param name="whereExpression">The where expression.</param>
        bool ObjectExists(string typeName, string whereExpression)
        {
            // Queries only the ID column of the table named by the type's main class InternalName,
            // filtered by the expression, and reports whether at least one row came back.
            DataTable table =
                _dbProvider.GetData(
                    _schemaService.GetType(typeName).MainClass.InternalName,
                    "ID",
                    whereExpression
                    );

            return (table.Rows.Count > 0);
        }
    }
}
