/*
 * Checks one action property definition against the input an action or trigger in a flow document
 * holds for it, and collects DocumentActionValidationResult entries instead of stopping at the
 * first failure. The model-aware Validate first reads the flow, schema attribute, schema
 * expression and action services from the ValidationContext into fields; the private checks depend
 * on that step. It then runs a fixed set of checks chosen by whether the model is an activity or a
 * trigger. Each check reports false together with its results, which are appended to a single
 * list.
 */
using Valnonex.DWP.Workflows.BizLogic.Extensions;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Actions;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Validation;
using Valnonex.DWP.Workflows.Contracts.Document;
using Valnonex.DWP.Workflows.Contracts.Document.ActivityItems;
using Valnonex.DWP.Workflows.Contracts.Schema;
using Valnonex.DWP.Workflows.Contracts.Schema.Asql;
using Valnonex.DWP.Workflows.Contracts.Services;
using Valnonex.DWP.Workflows.Contracts.Transformation.ValueTypes;
using Valnonex.Common;
using Valnonex.Common.Json;
using Valnonex.Persistence.Contracts;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Valnonex.DWP.Workflows.BizLogic.Validation.Validators
{
	public class ActionPropertyValidator : AbstractValidator<FlowActionPropertyInfo>
	{
		private readonly ILocalizationService localizationService;

		/// <summary>
		/// These four fields are null until the model-aware Validate assigns them from the context.
		/// Each call replaces them.
		/// </summary>
		private IFlowActionService _actionService;
		private IFlowService _flowService;
		private ISchemaAttributeService _schemaAttributeService;
		private ISchemaExpressionService _schemaExpressionService;

		public ActionPropertyValidator(ILocalizationService localizationService)
		{
			this.localizationService = localizationService;
		}

		protected override IEnumerable<ValidationResult> Validate(FlowActionPropertyInfo instance, object model, ValidationContext validationContext)
		{
			this._flowService = (IFlowService)validationContext.GetService(typeof(IFlowService));
			this._schemaAttributeService = (ISchemaAttributeService)validationContext.GetService(typeof(ISchemaAttributeService));
			this._schemaExpressionService = (ISchemaExpressionService)validationContext.GetService(typeof(ISchemaExpressionService));
			this._actionService = (IFlowActionService)validationContext.GetService(typeof(IFlowActionService));

			var validationResults = new List<ValidationResult>();
			// The document may be null when the context has no "FlowDocument" entry. The
			// relation-chain check dereferences it whenever a dynamic value survives the relation
			// check.
			var document = validationContext.Items.TryGetValue("FlowDocument", out var target) ? target as FlowDocumentModel : null;
			// A null model, or one that is neither an activity nor a trigger, matches no case, so
			// the result is an empty list.
			switch (model)
			{
				case FlowActivityItem actionModel:
					if (!this.ValidRequiredProperties(actionModel, instance, out List<ValidationResult> requiredPropertyValidationResults))
						validationResults.AddRange(requiredPropertyValidationResults);

					if (!this.ValidObjectReferences(actionModel, instance, document, out List<ValidationResult> objReferenceValidationResults))
						validationResults.AddRange(objReferenceValidationResults);

					if (!this.ValidDynamicExpressionRelationChain(actionModel, instance, document, out List<ValidationResult> dynamicRelationChainValidationResults))
						validationResults.AddRange(dynamicRelationChainValidationResults);

					if (!this.ValidManyToManyPropertyReferences(actionModel, instance, out List<ValidationResult> manyToManyRelationValidationResults))
						validationResults.AddRange(manyToManyRelationValidationResults);
					break;

				case FlowTriggerItem triggerModel:
					if (!this.ValidRequiredProperties(triggerModel, instance, out List<ValidationResult> reqPropertyResults))
						validationResults.AddRange(reqPropertyResults);

					if (!this.ValidObjectReferences(triggerModel, instance, document, out List<ValidationResult> objReferenceResults))
						validationResults.AddRange(objReferenceResults);

					if (!this.ValidateCoRuConditions(triggerModel, instance, out List<ValidationResult> coRuValidationResults))
						validationResults.AddRange(coRuValidationResults);

					break;
			}

			return validationResults;
		}

		/// <summary>
		/// Passes a null model, so this overload always returns no results.
		/// </summary>
		public override IEnumerable<ValidationResult> Validate(FlowActionPropertyInfo instance, ValidationContext validationContext)
		{
			return this.Validate(instance, null, validationContext);
		}

		private bool ValidRequiredProperties(FlowActionItemBase actionModel, FlowActionPropertyInfo instance, out List<ValidationResult> validationResults)
		{
			CheckValidationArguments(actionModel, instance);
			validationResults = new List<ValidationResult>();
			// Skips the check unless the property is Required, has no RequiredGroup, and is not
			// Hidden. For example, Required with RequiredGroup "g" returns true at once.
			if (!(instance.RequiredGroup.IsNullOrEmpty() && instance.Required) || instance.Hidden)
				return true;

			// A missing value is allowed when TakeFromProperty supplies one.
			if (!actionModel.ContainsPropertyValue(instance.TechnicalName) && !instance.TakeFromProperty.HasValue)
				validationResults.Add(new DocumentActionValidationResult(actionModel.Id, instance.TechnicalName, this.localizationService.LocalizeString(ValidationMessages.NoRequiredValue, instance.Title)));

			return !validationResults.Any();
		}

		private bool ValidateCoRuConditions(FlowActionItemBase actionModel, FlowActionPropertyInfo instance, out List<ValidationResult> validationResults)
		{
			validationResults = new List<ValidationResult>();
			// Applies only to the Condition property of OnRecordCreation and OnRecordUpdate
			// triggers. Everything else passes.
			if (actionModel.Name is not ("OnRecordCreation" or "OnRecordUpdate") || instance.TechnicalName != "Condition")
				return true;

			object conditionValue = null;
			// The stored input is serialized to JSON and parsed back into value types, and only
			// the first one is kept as a condition. A missing input, a null input, or a first
			// value that is not a ConditionValueType makes condition null, so the check passes.
			ConditionValueType condition = actionModel.Inputs?.TryGetValue(instance.TechnicalName, out conditionValue) == true && conditionValue != null
				? ValueTypeExtensions.ToValueTypes(JsonExtensions.ToJson(conditionValue)).FirstOrDefault() as ConditionValueType
				: null;
			if (condition == null)
				return true;

			// Each dynamic value in the condition may follow at most one relation. One with two
			// RelationIds fails, and a condition with no dynamic values passes.
			bool hasValidConditions = condition.ToDynamicValues().TrueForAll(dynamicValue => dynamicValue.RelationIds.Count <= 1);
			if (hasValidConditions)
				return true;

			validationResults.Add(new DocumentActionValidationResult(actionModel.Id, instance.TechnicalName, this.localizationService.LocalizeString(ValidationMessages.CoRuConditionNestedPropertiesNotSupported)));
			return false;
		}

		private bool ValidObjectReferences(FlowActionItemBase actionModel, FlowActionPropertyInfo instance, FlowDocumentModel document, out List<ValidationResult> validationResults)
		{
			CheckValidationArguments(actionModel, instance);
			validationResults = new List<ValidationResult>();
			if (instance.Hidden)
				return true;

			var referenceValidationResults = new List<ValidationResult>();
			// The getter reports display strings through this callback. Each null entry produces
			// one invalid-reference result, so two nulls give two results.
			this._flowService.DisplayExpressionGetter(instance, actionModel, document, (_, displayStrings) =>
			{
				IEnumerable<DocumentActionValidationResult> results = displayStrings
					.Where(d => d == null)
					.Select(o => new DocumentActionValidationResult(actionModel.Id, instance.TechnicalName, this.localizationService.LocalizeString(ValidationMessages.InvalidObjectReference, o)));

				referenceValidationResults.AddRange(results);
			});

			validationResults.AddRange(referenceValidationResults);
			return !validationResults.Any();
		}

		/// <summary>
		/// Only the property info is checked. The action is used in the message and so must be
		/// non-null.
		/// </summary>
		private static void CheckValidationArguments(FlowActionItemBase actionModel, FlowActionPropertyInfo instance)
		{
			if (instance == null)
				throw new PandoraException("Can not validate '" + actionModel.Id + "' action property: instance argument is null");
		}

		private bool ValidDynamicExpressionRelationChain(FlowActionItemBase actionModel, FlowActionPropertyInfo instance, FlowDocumentModel documentModel, out List<ValidationResult> validationResults)
		{
			CheckValidationArguments(actionModel, instance);
			validationResults = new List<ValidationResult>();
			// No stored input means nothing to check. The Hidden test comes only after this, and
			// both cases return true.
			actionModel.Inputs.TryGetValue(instance.TechnicalName, out var value);
			if (value == null)
				return true;

			if (instance.Hidden)
				return !validationResults.Any();

			// For each dynamic object value, in order: its relation ids must exist in the schema,
			// and its source action must exist in the document. Failing either adds one result and
			// skips the remaining checks for that value. The later checks each add their own
			// result and do not stop the loop.
			foreach (DynamicObjectValueType dynamicValueType in value.ToValueTypes<DynamicObjectValueType>().Where(s => s != null))
			{
				// GetSchemaObjectOrDefault returning null for any id in the chain makes the whole
				// relation invalid.
				bool relationIsInvalid = dynamicValueType.RelationIds.Exists(r => this._schemaAttributeService.GetSchemaObjectOrDefault(r) == null);
				if (relationIsInvalid)
				{
					validationResults.Add(new DocumentActionValidationResult(actionModel.Id, instance.TechnicalName, this.localizationService.LocalizeString(ValidationMessages.InvalidDynamicExpressionRelationReference)));
					continue;
				}

				FlowActionItemBase dynamicAction = documentModel.GetAction(dynamicValueType.ActionId);
				if (dynamicAction == null)
				{
					validationResults.Add(new DocumentActionValidationResult(actionModel.Id, instance.TechnicalName, this.localizationService.LocalizeString(ValidationMessages.InvalidInputReferencedActionOutputChanged, actionModel.CustomTitle ?? actionModel.Name)));
					continue;
				}

				string entityName;
				try
				{
					// Any exception while resolving the entity name becomes a result carrying the
					// exception message, and the value is skipped.
					entityName = this._actionService.GetEntityName(documentModel, actionModel.Id, dynamicValueType, instance).Item1;
				}
				catch (Exception e)
				{
					validationResults.Add(new DocumentActionValidationResult(actionModel.Id, instance.TechnicalName, e.Message));
					continue;
				}

				// An empty entity name skips the output-match check but not the order and
				// expression checks.
				if (!entityName.IsNullOrEmpty() && !this.ValidateInputMatchesOutputOfDynamicAction(actionModel.CustomTitle ?? actionModel.Name, dynamicValueType.RelationIds, entityName, out string error))
					validationResults.Add(new DocumentActionValidationResult(actionModel.Id, instance.TechnicalName, error));

				if (!this.ValidateActionsOrder(actionModel.CustomTitle ?? actionModel.Name, actionModel, dynamicAction, documentModel, out string actionsOrderErrors))
					validationResults.Add(new DocumentActionValidationResult(actionModel.Id, instance.TechnicalName, actionsOrderErrors));

				// entityName is passed by ref, so GetExpression may replace it before
				// ValidateExpression uses it. The last argument marks properties edited as CO_RU
				// conditions.
				IAsqlExpression dynamicExpression = this._schemaExpressionService.GetExpression(ref entityName, dynamicValueType.RelationIds, instance.Editor == FlowActionPropertyEditorType.CO_RU_CONDITION);
				string displayValue = dynamicValueType.GetRelationClassName();
				if (!this._schemaExpressionService.ValidateExpression(entityName, dynamicExpression.Value, displayValue, dynamicExpression.DisplayValue, out IList<string> errors))
					validationResults.AddRange(errors.Select(e => new DocumentActionValidationResult(actionModel.Id, instance.TechnicalName, e)));
			}

			return !validationResults.Any();
		}

		private bool ValidManyToManyPropertyReferences(FlowActivityItem actionModel, FlowActionPropertyInfo instance, out List<ValidationResult> validationResults)
		{
			CheckValidationArguments(actionModel, instance);

			actionModel.Inputs.TryGetValue(instance.TechnicalName, out var value);
			if (value == null || instance.Hidden)
			{
				validationResults = new List<ValidationResult>();
				return true;
			}

			// Fails when the property is single-valued and any relation in any dynamic value
			// resolves to a many-to-many relation. Unknown ids resolve to null and do not count.
			// However many values match, only one result is produced.
			bool invalid = value.ToValueTypes<DynamicObjectValueType>()
				.Select(o => o.RelationIds)
				.Any(r => r.Select(relId => this._schemaAttributeService.GetSchemaObjectOrDefault(relId))
					.Any(o => !instance.IsMultiple && IsManyToMany(o)));

			validationResults = invalid ? new List<ValidationResult>(1) { new DocumentActionValidationResult(actionModel.Id, instance.TechnicalName, this.localizationService.LocalizeString(ValidationMessages.InvalidSingleValueReferenceToMultipleValue)) }
				: new List<ValidationResult>();

			return !invalid;
		}

		/// <summary>
		/// Only the first relation id is looked up among the attributes of the entity the dynamic
		/// action outputs. An empty chain passes without a lookup.
		/// </summary>
		private bool ValidateInputMatchesOutputOfDynamicAction(string action, List<Guid> relationIds, string entityName, out string error)
		{
			error = null;
			if (relationIds.Count == 0)
				return true;

			// Actions listed in ActivitiesSupportingOnlyCiArguments query attributes with
			// TargetType 22. All other actions use a default request.
			var schemaAttributeRequest = ActivityConstants.ActivitiesSupportingOnlyCiArguments.Contains(action) ? new SchemaAttributeRequest { TargetType = 22 } : new SchemaAttributeRequest();

			if (this._schemaAttributeService.GetClassAttributes(entityName, schemaAttributeRequest).SelectMany(s => s.Attributes).Any(x => x.Id == relationIds.FirstOrDefault()))
				return true;

			error = this.localizationService.LocalizeString(ValidationMessages.InvalidInputReferencedActionOutputChanged, action);
			return false;
		}

		/// <summary>
		/// Breadth-first search backwards along Prev links from the referencing action. It succeeds
		/// once the referenced action is dequeued, including when both are the same action. For
		/// example, if C.Prev is [B] and B.Prev is [A], then searching from C for A dequeues C,
		/// then B, then A, and returns true. If the referenced action is never reached, it returns
		/// false with a localized position error.
		/// </summary>
		private bool ValidateActionsOrder(string action, FlowActionItemBase referencingAction, FlowActionItemBase referencedAction, FlowDocumentModel document, out string actionsOrderErrors)
		{
			var alreadyVisitedActions = new HashSet<string> { referencingAction.Id };
			Queue<FlowActionItemBase> queue = new Queue<FlowActionItemBase>(new[] { referencingAction });

			while (queue.Count > 0)
			{
				FlowActionItemBase dequeuedReferencingAction = queue.Dequeue();
				if (dequeuedReferencingAction.Id == referencedAction.Id)
				{
					actionsOrderErrors = null;
					return true;
				}

				// The visited set keeps an action that is shared by several branches, or that lies
				// on a cycle, from being queued twice. This makes the loop end.
				foreach (string prevActionId in dequeuedReferencingAction.Prev.Where(s => !alreadyVisitedActions.Contains(s)))
				{
					queue.Enqueue(document.GetAction(prevActionId));
					alreadyVisitedActions.Add(prevActionId);
				}
			}

			actionsOrderErrors = this.localizationService.LocalizeString(ValidationMessages.InvalidActionPosition, action);
			return false;
		}

		/// <summary>
		/// A null schema object, as returned for an unknown id, is not many-to-many.
		/// </summary>
		private static bool IsManyToMany(SchemaObject schemaObject) => schemaObject is RelationSchema relationSchema && relationSchema.RelationType == RelationType.ManyToMany;
	}
}
