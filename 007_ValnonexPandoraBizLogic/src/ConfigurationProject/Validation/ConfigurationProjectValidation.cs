/*
 * Validates configuration project changes by sending each change, according to its artifact type,
 * to one of five type-specific validators and stopping at the first failure. ValidateChanges walks
 * an array of changes, rejects a repeated workflow ID before validating it, and hands every change
 * to ValidateChange, which does the dispatch. GetString looks up message texts keyed on this class
 * and is also used by the data definition validator.
 */
using System;
using System.Collections.Generic;
using Valnonex.Pandora.Contracts.ConfigurationProject;
using Valnonex.Persistence.Contracts;
using GRM = Valnonex.Resources.GRM;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject.Validation
{
    public class ConfigurationProjectValidation : IConfigurationProjectValidation
    {
        private readonly ConfigurationItemChangeValidation _ciValidation;
        private readonly DataDefinitionChangeValidation _ddValidation;
        private readonly LayoutChangeValidation _layoutValidation;
        private readonly ObjectChangeValidation _objectChangeValidation;
        private readonly WorkflowChangeValidation _workflowChangeValidation;

        /// <summary>
        /// schemaService goes to all five validators; the configuration item validator is the only
        /// one built without dbProvider.
        /// </summary>
        public ConfigurationProjectValidation(ISchemaService schemaService, IDbProvider dbProvider)
        {
            _ciValidation = new ConfigurationItemChangeValidation(schemaService);
            _ddValidation = new DataDefinitionChangeValidation(schemaService, dbProvider);
            _layoutValidation = new LayoutChangeValidation(schemaService, dbProvider);
            _objectChangeValidation = new ObjectChangeValidation(schemaService, dbProvider);
            _workflowChangeValidation = new WorkflowChangeValidation(schemaService, dbProvider);
        }

        public ConfigurationProjectValidationResult ValidateChanges(ConfigurationProjectChange[] changes)
        {
            // Starts invalid, so a null array, and also an empty array that never enters the loop,
            // both return IsValid false with no error message.
            var result = new ConfigurationProjectValidationResult {IsValid = false};
            // No changes, nothing to validate
            if (changes == null)
            {
                return result;
            }

            // Tracks the workflow IDs seen so far; a null Id counts as Guid.Empty, so two workflow
            // changes without an Id are reported as duplicates.
            var processedWorkflowIds = new HashSet<Guid>();
            foreach (var change in changes)
            {
                var changeType = (ConfigurationProjectChangeArtifactType) change.Type;
                if (changeType == ConfigurationProjectChangeArtifactType.Workflow)
                {
                    // HashSet.Add returns false when the ID is already present, and this check
                    // runs before the change itself is validated. Every element must be non-null,
                    // since its Type is read directly.
                    if (!processedWorkflowIds.Add(change.Id.GetValueOrDefault()))
                    {
                        result.IsValid = false;
                        // Names the workflow by DisplayName, falling back to SchemaName when
                        // DisplayName is blank.
                        result.ErrorMessage = string.Format(GetString("WorkflowDublicate"), string.IsNullOrWhiteSpace(change.DisplayName) ? change.SchemaName : change.DisplayName, change.Id);
                        return result;
                    }
                }
                
                // Each result replaces the previous one, so the returned result is that of the
                // first failing change or, when all pass, that of the last change.
                result = ValidateChange(change);
                if (!result.IsValid)
                {
                    break;
                }
            }

            return result;
        }

        public ConfigurationProjectValidationResult ValidateChange(ConfigurationProjectChange change)
        {
            var changeType = (ConfigurationProjectChangeArtifactType) change.Type;
            // System changes share the configuration item validator, and both layout kinds share
            // the layout validator; any unlisted type yields an error result rather than an
            // exception.
            var result = changeType switch
            {
                ConfigurationProjectChangeArtifactType.ConfigurationItem => _ciValidation.Validate(change),
                ConfigurationProjectChangeArtifactType.DataDefinition => _ddValidation.Validate(change),
                ConfigurationProjectChangeArtifactType.System => _ciValidation.Validate(change),
                ConfigurationProjectChangeArtifactType.DetailLayout => _layoutValidation.Validate(change),
                ConfigurationProjectChangeArtifactType.ListLayout => _layoutValidation.Validate(change),
                ConfigurationProjectChangeArtifactType.Object => _objectChangeValidation.Validate(change),
                ConfigurationProjectChangeArtifactType.Workflow => _workflowChangeValidation.Validate(change),
                _ => new ConfigurationProjectValidationResult {IsValid = false, ErrorMessage = GetString("SchemaChangeTypeNotDefined")}
            };

            return result;
        }

        public static string GetString(string key)
        {
            return Valnonex.Resources.GRM.GetString(typeof(ConfigurationProjectValidation), key);
        }
    }
}
