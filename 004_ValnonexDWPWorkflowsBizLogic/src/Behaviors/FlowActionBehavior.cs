/*
 * Validates flow action records before they are added or modified, and clears the flow action
 * cache after any add, modify or remove. OnAdding and OnModifing check the caption template
 * against the action's properties, reject duplicate technical names and, for activity-backed
 * actions, match each property against the activity's properties and CLR property types.
 * OnModifing also checks configuration-item references and compares the record with its previous
 * value. It blocks removing a property, or newly making one required, when the latest released
 * workflow documents that use the action depend on it. Every failure is raised as a
 * PandoraException carrying an error key and a default message.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Valnonex.Common;
using Valnonex.Common.Extensions;
using Valnonex.Contracts.Actions;
using Valnonex.DWP.Workflows.BizLogic.Extensions;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Actions;
using Valnonex.DWP.Workflows.Contracts.Document;
using Valnonex.DWP.Workflows.Contracts.Persistence;
using Valnonex.DWP.Workflows.Contracts.Services;
using Valnonex.DWP.Workflows.Contracts.Transformation;
using Valnonex.DWP.Workflows.Persistence.Entities;
using Valnonex.Hosting.Contracts;
using Valnonex.Persistence;
using Valnonex.Persistence.Contracts;
using Valnonex.ServiceRepository.Contracts.DataContracts;
using Valnonex.Workflows.Activities;
using Valnonex.Workflows.Activities.Common.Data;

namespace Valnonex.DWP.Workflows.BizLogic.Behaviors
{
    /// <summary>
    /// Represents methods to work with flow action items.
    /// </summary>
    public class FlowActionBehavior : GenericEntityBehavior<FlowActionRecord>
    {
        /// <summary>
        /// Kept so that IFlowActionService and IFlowActionRepository are resolved on each use
        /// rather than once here.
        /// </summary>
        private readonly IDependencyResolver _resolver;
        /// <summary>
        /// Used only by HasAvailableType to accept text or custom-value properties whose CLR type
        /// has a registered transformer.
        /// </summary>
        private readonly IValueTransformerContainer _valueTransformerContainer;
        /// <summary>
        /// Source of the workflow classes' released documents searched in GetReleasedFlows.
        /// </summary>
        private readonly IDbProvider _dbProvider;

        /// <summary>
        /// Marks a caption part such as {required-group:Name} as a reference to a required group
        /// rather than to a property.
        /// </summary>
        internal const string RequiredGroupPlaceholder = "required-group";

        /// <summary>
        /// Initializes a new instance of <see cref="FlowActionBehavior"/> class.
        /// </summary>
        /// <param name="resolver">The <see cref="IDependencyResolver"/>.</param>
        public FlowActionBehavior(IDependencyResolver resolver)
        {
            _resolver = Guard.NullArgument(resolver, "resolver");
            // These two services are resolved once and kept for the lifetime of the behavior.
            _dbProvider = _resolver.Get<IDbProvider>();
            _valueTransformerContainer = _resolver.Get<IValueTransformerContainer>();
        }

        /// <see cref="GenericEntityBehavior{TRecord}.OnAdding"/>
        public override void OnAdding(FlowActionRecord dbRecord, BehaviorActionContext context)
        {
            base.OnAdding(dbRecord, context);

            // Unlike OnModifing, properties are not filtered by IsDeleted here, so every property
            // on the new record takes part in the checks.
            ValidateCaption(dbRecord.FlowActionFragment.CaptionTemplate, dbRecord.Properties.ToList());
            ValidateDuplicates(dbRecord.Properties.ToList(), p => p.TechnicalName, "DuplicateProperty", "{0} property already exists.");

            var workflowActivity = dbRecord.FlowActionFragment.WorkflowActivity;
            // The activity check runs only for Activity implementations that have an activity id;
            // otherwise property types are not checked against any activity.
            if (dbRecord.FlowActionFragment.ImplementationType == FlowActionImplementationType.Activity && workflowActivity.HasValue)
            {
                ValidateActivityProperties(dbRecord.Properties.ToList(), workflowActivity.Value);
            }
        }

        /// <see cref="GenericEntityBehavior{TRecord}.OnModifing"/>
        public override void OnModifing(FlowActionRecord dbRecord, BehaviorActionContext context)
        {
            base.OnModifing(dbRecord, context);

            // Properties flagged as deleted are left out, so every check below and the comparison
            // with the old record see only the surviving set.
            var properties = dbRecord.Properties.Where(p => !p.IsDeleted).ToList();
            ValidateCaption(dbRecord.FlowActionFragment.CaptionTemplate, properties);
            ValidateDuplicates(properties, p => p.TechnicalName, "DuplicateProperty", "{0} property already exists.");
            // This can change the record itself by clearing dangling TakeCiFromProperty references
            // before it is saved.
            ValidateConfigurationItemProperties(dbRecord, properties);

            var workflowActivity = dbRecord.FlowActionFragment.WorkflowActivity;
            if (dbRecord.FlowActionFragment.ImplementationType == FlowActionImplementationType.Activity && workflowActivity.HasValue)
            {
                ValidateActivityProperties(properties, workflowActivity.Value);
            }

            var originalRecord = context.OldValue as FlowActionRecord;

            // With no previous record, or one with no properties, there is nothing to compare, so
            // the released-workflow checks are skipped.
            if (originalRecord?.Properties?.Any() != true)
            {
                return;
            }

            // A property is treated as removed when its Id is missing from the surviving set. A
            // released workflow blocks the removal if its action item has a value for that
            // property, or if the property was both required and hidden.
            var deletedProperties = originalRecord.Properties.Where(c => properties.All(oc => oc.Id != c.Id));
            ValidateReleasedFlowProperties(
                dbRecord,
                deletedProperties,
                (a, p) => a.TryGetValue(p.TechnicalName, out _) || p.Required && p.Hidden,
                (p, flows) => ThrowExceptionForUnableToRemoveOrAddProperty("UnableToRemoveProperty", "Unable to remove {0} property as it is used in the latest released version of the following Workflows: {1}.", p, flows));

            // A property is treated as newly required when it existed and was not required but now
            // is, or when it is new and required. A released workflow blocks this if its action
            // item holds no value for it.
            var changedRequiredAsCascade = properties.Where(c =>
                (originalRecord.Properties.Any(oc => oc.Id == c.Id && !oc.Required) || originalRecord.Properties.All(oc => oc.Id != c.Id)) &&
                c.Required);
            ValidateReleasedFlowProperties(
                dbRecord,
                changedRequiredAsCascade,
                (a, p) => !a.ContainsPropertyValue(p.TechnicalName),
                (p, flows) => ThrowExceptionForUnableToRemoveOrAddProperty("UnableAddingProperty", "Unable to add {0} property as it is used in the latest released version of the following Workflows: {1}.", p, flows));
        }

        /// <summary>
        /// Always throws, and lists at most the first five affected workflow names, joined by
        /// commas, in the message.
        /// </summary>
        private static void ThrowExceptionForUnableToRemoveOrAddProperty(string errorKey, string defaultMessage, string parameter, IDictionary<Guid, string> affectedFlows)
        {
            throw new PandoraException(false, errorKey, defaultMessage, parameter, string.Join(",", affectedFlows.Values.Take(5)));
        }

        /// <summary>
        /// For each configuration-item property that takes its configuration item from another
        /// property, the referenced property must exist among the surviving properties and have a
        /// compatible data type.
        /// </summary>
        private static void ValidateConfigurationItemProperties(
            FlowActionRecord dbRecord,
            List<FlowActionPropertyFragment> properties)
        {
            foreach (var property in properties.Where(p => p.DataType == ActionParameterDataType.ConfigurationItem && !p.TakeCiFromProperty.IsNullOrEmpty()))
            {
                var targetProperty = properties.FirstOrDefault(x => x.TechnicalName.Equals(property.TakeCiFromProperty));

                // A reference to a property that no longer exists does not fail. The reference is
                // cleared on the record's own fragment, matched by Id, and the fragment is skipped
                // if no Id matches.
                if (targetProperty == null)
                {
                    var dbProperty = dbRecord.Properties.FirstOrDefault(c => c.Id == property.Id);

                    if (dbProperty == null)
                    {
                        continue;
                    }

                    dbProperty.TakeCiFromProperty = null;

                    continue;
                }

                var requiredDataTypes = new[]
                    {
                        ActionParameterDataType.UnicodeText,
                        ActionParameterDataType.ConfigurationItem,
                        ActionParameterDataType.CustomValue
                    };

                // The referenced property must be unicode text, a configuration item or a custom
                // value; any other data type is rejected.
                if (!requiredDataTypes.Contains(targetProperty.DataType))
                {
                    throw new PandoraException(
                        false,
                        "PropertyWrongType",
                        "The Configuration Item for the property {0} is specified by reference to a property {1} with wrong data type",
                        property.Title,
                        property.TakeCiFromProperty);
                }
            }
        }

        /// <see cref="GenericEntityBehavior{TRecord}.OnAdded"/>
        public override void OnAdded(FlowActionRecord dbRecord, BehaviorActionContext context)
        {
            base.OnAdded(dbRecord, context);
            // Clearing the cache after each change means later reads through IFlowActionService do
            // not return stale action definitions.
            ClearActionsCache();
        }

        /// <see cref="GenericEntityBehavior{TRecord}.OnModified"/>
        public override void OnModified(FlowActionRecord dbRecord, BehaviorActionContext context)
        {
            base.OnModified(dbRecord, context);
            ClearActionsCache();
        }

        /// <see cref="GenericEntityBehavior{TRecord}.OnRemoved"/>
        public override void OnRemoved(FlowActionRecord dbRecord, BehaviorActionContext context)
        {
            base.OnRemoved(dbRecord, context);
            ClearActionsCache();
        }

        /// <summary>
        /// For each property, the name must exist among the activity's execution component
        /// properties. A property that is required on the activity must also be required on the
        /// action. Then, if the repository knows the activity's CLR type name, reflection looks up
        /// the property and checks that its data type is compatible.
        /// </summary>
        private void ValidateActivityProperties(List<FlowActionPropertyFragment> properties, Guid activityId)
        {
            var flowActionService = _resolver.Get<IFlowActionService>();
            var repository = _resolver.Get<IFlowActionRepository>();
            var activityTypes = repository.GetActivityTypes(new[] { activityId });
            var activityProperties = flowActionService.GetExecutionComponentProperties(activityId, null);
            foreach (var actionProp in properties)
            {
                var acProp = activityProperties.FirstOrDefault(a => a.Name == actionProp.TechnicalName)
                    ?? throw new PandoraException(false, "UnavailableProperty", "{0} property is unavailable to use.", actionProp.TechnicalName);

                if (acProp.Required && !actionProp.Required)
                {
                    throw new PandoraException(false, "NonRequiredProperty", "{0} property should be required.", actionProp.TechnicalName);
                }

                // This lookup does not depend on the current property, so a missing entry skips
                // the type check for every property of the action.
                if (!activityTypes.TryGetValue(activityId, out var activityType))
                {
                    continue;
                }

                // If the type name cannot be resolved, or the type has no property of that name,
                // the result is null and the property fails with IncorrectDataType.
                var propertyType = Type.GetType(activityType)?.GetProperty(acProp.Name);
                // The cast assumes ActionParameterDataType values share their numeric values with
                // ParameterDataType.
                if (propertyType == null || !HasAvailableType((ParameterDataType)actionProp.DataType, propertyType.PropertyType))
                {
                    throw new PandoraException(false, "IncorrectDataType", "{0} property has incorrect data type.", actionProp.TechnicalName);
                }
            }
        }

        /// <summary>
        /// Each property is searched separately. The first one that any released workflow depends
        /// on triggers errorAction, which throws in both callers and ends the loop.
        /// </summary>
        private void ValidateReleasedFlowProperties(
            FlowActionRecord dbRecord,
            IEnumerable<FlowActionPropertyFragment> properties,
            Func<FlowActionItemBase, FlowActionPropertyFragment, bool> anyRelatedFlows,
            Action<string, IDictionary<Guid, string>> errorAction)
        {
            foreach (var property in properties)
            {
                var releasedFlows = GetReleasedFlows(dbRecord.FlowActionFragment.TechnicalName, (a => anyRelatedFlows(a, property)));
                if (releasedFlows.Any())
                {
                    errorAction(property.TechnicalName, releasedFlows);
                }
            }
        }

        /// <summary>
        /// The query narrows workflow classes to those whose released document text contains the
        /// action name, with apostrophes doubled for the SQL literal. Each document is then parsed,
        /// and only action items or a trigger whose name equals the action exactly are passed to
        /// the predicate. The result maps workflow ID to name.
        /// </summary>
        private Dictionary<Guid, string> GetReleasedFlows(string action, Func<FlowActionItemBase, bool> predicate)
        {
            var workflows = _dbProvider
                .GetUnsecureData(
                    "DWPWorkflowClassBase",
                    "ID, Name, ReleasedVersion.Document as Document",
                    "ReleasedVersion.Document like '%" + action?.Replace("'", "''") + "%'",
                    r => (
                        ID: r.GetField<Guid>("ID"),
                        Name: r.GetField<string>("Name"),
                        Document: r.GetField<string>("Document")));

            return workflows.Where(obj =>
                {
                    // Workflows whose released document is empty cannot use the action and are
                    // skipped.
                    if (obj.Document.IsNullOrEmpty()) return false;
                    var doc = obj.Document.FromFlowJson<FlowDocumentModel>();
                    return doc.Actions.Where(a => a.Name == action).Any(predicate)
                                                     || doc.Trigger.Name == action && predicate(doc.Trigger);
                })
                .ToDictionary(k => k.ID, v => v.Name);
        }

        /// <summary>
        /// Checks the caption template. For "Reset {User} {required-group: A B}" the parts are
        /// "User" and "required-group:AB". "User" must occur as a substring of some property's
        /// TechnicalName, so a property named "UserId" also satisfies it, and "AB" must occur
        /// within some property's RequiredGroup. An empty caption passes.
        /// </summary>
        private static void ValidateCaption(string caption, List<FlowActionPropertyFragment> properties)
        {
            if (caption.IsNullOrEmpty())
            {
                return;
            }

            var availableProperties = properties.Select(p => new { p.TechnicalName, Group = p.RequiredGroup });
            var all = GetAllParts(caption)
                .ToArray();

            var groups = all
                .Where(p => p.Contains($"{RequiredGroupPlaceholder}:"))
                .ToArray();

            var notFoundProperty = all.Except(groups)
                .FirstOrDefault(p => !availableProperties.Any(ap => ap.TechnicalName.Contains(p)));

            if (notFoundProperty != null)
            {
                throw new PandoraException(
                    false,
                    "PropertyInvalidCaption",
                    "The provided Caption Template is invalid. Referenced property '{0}' does not exist",
                    notFoundProperty);
            }

            // Rejects a part that appears twice, such as "{User} and {User}", as well as a group
            // that is repeated.
            ValidateDuplicates(all, p => p, "DuplicateCaption", "The provided Caption Template is invalid. Referenced property or group {0} have duplicates");

            // Duplicate technical names are rejected here under the DuplicateCaption key, and
            // because this runs before the callers' own DuplicateProperty check, that key is the
            // one reported.
            var duplicatedProperty = properties
                .GroupBy(p => p.TechnicalName, p => p, (key, g) => new { Name = key, Properties = g.ToList() })
                .FirstOrDefault(p => p.Properties.Count > 1);
            if (duplicatedProperty != null)
            {
                throw new PandoraException(
                    false,
                    "DuplicateCaption",
                    "The provided Caption Template is invalid. Referenced property or group {0} have duplicates",
                    duplicatedProperty.Name);
            }

            if (groups.Length == 0)
            {
                return;
            }

            // Takes the text after the first colon as the group name, so "required-group:AB"
            // yields "AB".
            var allGroups = groups
                .Select(g => Regex.Replace(g.Split(':')[1], @"\s+", ""))
                .ToArray();

            // Properties with no RequiredGroup never satisfy a group reference.
            var notFoundGroup = allGroups.FirstOrDefault(p => availableProperties.All(ap => ap.Group?.Contains(p) != true));
            if (notFoundGroup != null)
            {
                throw new PandoraException(
                    false,
                    "InvalidCaptionGroup",
                    "The provided Caption Template is invalid. Referenced required group {0} does not exist", notFoundGroup);
            }

            ValidateDuplicates(allGroups, p => p, "DuplicateCaption", "The provided Caption Template is invalid. Referenced property or group {0} have duplicates");
        }

        /// <summary>
        /// Groups items by the selected key and throws for the first key that occurs more than
        /// once, using default case-sensitive string equality. Empty input passes.
        /// </summary>
        private static void ValidateDuplicates<T>(IEnumerable<T> data, Func<T, string> keySelector, string errorMessageKey, string defaultMessageTemplate)
        {
            var propertiesDuplicatesNames = data
            .GroupBy(keySelector, p => p, (key, g) => new { Name = key, DataList = g.ToList() });
            var findDuplicate = propertiesDuplicatesNames.FirstOrDefault(p => p.DataList.Count > 1);
            if (findDuplicate != null)
            {
                throw new PandoraException(
                    false,
                    errorMessageKey,
                    defaultMessageTemplate, findDuplicate.Name);
            }
        }

        private bool HasAvailableType(ParameterDataType dataType, Type propertyType)
        {
            // Wrapper types are unwrapped so that their first type argument is compared instead;
            // for example, Activity<string> is checked as string, provided
            // ArgumentUtils.ArgumentGenericTypes holds any entries.
            bool isGeneric = propertyType.IsGenericType && ArgumentUtils.ArgumentGenericTypes.Any(a =>
                a.Value == propertyType.GetGenericTypeDefinition() ||
                propertyType.GetGenericTypeDefinition() == typeof(Activity<>));
            if (isGeneric)
            {
                propertyType = propertyType.GetGenericArguments()[0];
            }

            // Each parameter data type accepts a set of CLR types, checked through
            // IsTypeOrCollectionType. ListBoxMultiSelect, MessageBox and AttentionTab accept any
            // type, and data types not listed accept none. ConfigurationItem accepts Guid or any
            // non-primitive type other than string, decimal or DateTime.
            return dataType switch
            {
                ParameterDataType.Boolean => propertyType.IsTypeOrCollectionType<bool>() || propertyType.IsTypeOrCollectionType<UndefinedBool>() || propertyType.IsTypeOrCollectionType<YesNo>(),
                ParameterDataType.ListBox => propertyType.IsTypeOrCollectionType<bool>() || propertyType.IsTypeOrCollectionType<UndefinedBool>() || propertyType.IsTypeOrCollectionType<YesNo>(),
                ParameterDataType.Currency => propertyType.IsTypeOrCollectionType<decimal>(),
                ParameterDataType.DateTime => propertyType.IsTypeOrCollectionType<DateTime>(),
                ParameterDataType.Decimal => propertyType.IsTypeOrCollectionType<float>(),
                ParameterDataType.PickupObject => propertyType.IsTypeOrCollectionType<Guid>() || propertyType.IsTypeOrCollectionType<ObjectReference>(),
                ParameterDataType.PickupObjectDropDown => propertyType.IsTypeOrCollectionType<int>() || propertyType.IsTypeOrCollectionType<PickupReference>() || propertyType.IsEnum,
                ParameterDataType.Integer => propertyType.IsTypeOrCollectionType<int>(),
                ParameterDataType.ComplianceRule => propertyType.IsTypeOrCollectionType<ComplianceRuleObjectActionContext>(),
                ParameterDataType.UnicodeText or ParameterDataType.CustomValue => propertyType.IsTypeOrCollectionType<string>() || propertyType == typeof(ResourceDescriptor) || _valueTransformerContainer.TransformerExists(
                                                                                     propertyType.IsGenericType ? propertyType.GetGenericArguments()[0] : propertyType),
                ParameterDataType.ConfigurationItem => propertyType.IsTypeOrCollectionType<Guid>() || !propertyType.IsPrimitive && !propertyType.IsTypeOrCollectionType<string>()
                                                       && !propertyType.IsTypeOrCollectionType<decimal>() && !propertyType.IsTypeOrCollectionType<DateTime>(),
                ParameterDataType.ListBoxMultiSelect or ParameterDataType.MessageBox or ParameterDataType.AttentionTab => true,
                _ => false
            };
        }

        private void ClearActionsCache()
        {
            // The service is resolved on each call, and its ClearCache is what invalidates the
            // cached actions.
            var cacheRepository = _resolver.Get<IFlowActionService>();
            cacheRepository.ClearCache();
        }

        /// <summary>
        /// Extracts each brace-delimited part made only of word characters, whitespace, colons and
        /// hyphens, with all whitespace removed. For "Hi {First Name} {x.y}" the result is just
        /// "FirstName", because the dot keeps "{x.y}" from matching. A caption without parts yields
        /// an empty list.
        /// </summary>
        internal static IEnumerable<string> GetAllParts(string input)
        {
            var parts = new List<string>();
            parts.AddRange(Regex
                .Matches(input, @"(?<={)[\w\s\:\-]+(?=})", RegexOptions.Multiline)
                .Cast<Match>()
                .Where(match => match.Success)
                .Select(match => Regex.Replace(match.Value, @"\s+", "")));
            return parts;
        }
    }
}
