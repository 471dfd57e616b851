/*
 * Turns a tree of workflow conditions into condition clause fragments on a compliance rule record.
 * The walk is depth first: each group writes its direct conditions, then recurses into its child
 * groups one group level deeper, carrying a running order number. For each condition,
 * HandleCondition resolves the left operand to a schema attribute id and path and maps the
 * operator. It also turns the right operand into a stored string through GetValue before filling a
 * new fragment. Schema lookups go through the injected services, and the database helper maps GUID
 * values to fragment ids.
 */
namespace Valnonex.DWP.Workflows.BizLogic.Xaml.Transformation.ComplianceRuleConditions
{
	using System;
	using System.Linq;
	using Valnonex.ComplianceRules.BizLogic;
	using Valnonex.ComplianceRules.BizLogic.Entities;
	using Valnonex.Common;
	using Valnonex.DataLayer.Persistence;
	using Valnonex.DWP.Workflows.BizLogic.Extensions;
	using Valnonex.DWP.Workflows.Contracts.DataContracts.Actions;
	using Valnonex.DWP.Workflows.Contracts;
	using Valnonex.DWP.Workflows.Contracts.Code;
	using Valnonex.DWP.Workflows.Contracts.Extensions;
	using Valnonex.DWP.Workflows.Contracts.NewDocument;
	using Valnonex.DWP.Workflows.Contracts.Schema;
	using Valnonex.DWP.Workflows.Contracts.Transformation.ValueTypes.Conditional.Function.ExpressionValueMember;
	using Valnonex.DWP.Workflows.Contracts.Trigger;
	using Valnonex.Persistence;
	using Valnonex.Persistence.Contracts;
	using Newtonsoft.Json.Linq;
	using talnerex.SPS.ComplianceRules.Base.Core.Pickups;

	public class ComplianceRuleConditionsBuilder : IComplianceRuleConditionsBuilder
	{
		private readonly ISchemaAttributeService schemaAttributeService;

		private readonly ISchemaService schemaService;

		private readonly IWdDbHelper wdDbHelper;

		public ComplianceRuleConditionsBuilder(ISchemaAttributeService schemaAttributeService, ISchemaService schemaService, IWdDbHelper wdDbHelper)
		{
			this.schemaAttributeService = schemaAttributeService;
			this.schemaService = schemaService;
			this.wdDbHelper = wdDbHelper;
		}

		public void BuildConditionClauses(ConditionItem condition, ComplianceRuleRecord rule, int initialOrder = 0)
		{
			// The top group is group level 0, and its first condition is joined with the group's
			// own logical operator.
			this.HandleConditionGroup(condition, rule, 0, initialOrder, condition.LogicalOperator);
		}

		private void HandleConditionGroup(
			ConditionItem group,
			ComplianceRuleRecord rule,
			int groupIndex,
			int conditionOrder,
			LogicalOperator parentOperator)
		{
			foreach ((ConditionItem condition, int index) in group.Conditions.WithIndex())
			{
				// The first condition of a group takes the operator handed down from the parent,
				// and later ones take the group's own operator. For example, with an And parent
				// and an Or group holding a and b, a is stored as And and b as Or.
				this.HandleCondition(rule, condition, groupIndex, conditionOrder, index == 0 ? parentOperator : group.LogicalOperator);
				conditionOrder++;
			}

			// Child groups go after all direct conditions and sit one group level deeper. Each
			// child starts from the order reached here, and the counter then moves past every
			// condition that child holds, so sibling groups do not share order numbers.
			foreach (ConditionItem childGroup in group.Groups)
			{
				this.HandleConditionGroup(childGroup, rule, groupIndex + 1, conditionOrder, group.LogicalOperator);
				conditionOrder += CountConditions(childGroup);
			}
		}

		/// <summary>
		/// Counts a group's conditions and those of all nested groups. A group with two conditions
		/// and one child holding three gives 5, the number of order values that group uses.
		/// </summary>
		private static int CountConditions(ConditionItem group)
		{
			return group.Conditions.Count() + group.Groups.Sum(g => CountConditions(g));
		}

		private void HandleCondition(
			ComplianceRuleRecord rule,
			ConditionItem condition,
			int groupIndex,
			int conditionOrder,
			LogicalOperator logicalOperator)
		{
			ExpressionBuilderValueInfo rawRightValue;
			// Any operator other than Or is stored as And.
			SPSComplianceRulePickupClauseCondition clauseCondition = logicalOperator == LogicalOperator.Or
				? SPSComplianceRulePickupClauseCondition.Or
				: SPSComplianceRulePickupClauseCondition.And;
			// Only the last item of the first left operand is used. The cast throws if that
			// operand is not a dynamic value descriptor, and Guid.Parse throws if the item's Value
			// is not a GUID.
			DynamicItemValue leftSideItem = ((DynamicValueItemDescriptor)condition.Left[0].Value).Items.Last();
			SchemaObject schemaObject = this.schemaAttributeService.GetSchemaObjectOrDefault(Guid.Parse(leftSideItem.Value));
			// The path has the form "classId.internalName". For a relation it uses the right-side
			// class and attribute. For a plain attribute, the owning class is looked up by the
			// attribute id.
			var (attributeId, attributePath) = schemaObject switch
			{
				RelationSchema relation => (
					relation.AttributeRight.Id, 
					$"{relation.ClassRight.Id}.{relation.AttributeRight.InternalName}"
				),
				AttributeSchema attribute => (
					attribute.Id,
					$"{schemaService.GetClassIdByAttributeId(attribute.Id)}.{attribute.InternalName}"
				),
				_ => throw new PandoraException("In Compliance Rule condition only dynamic value is permitted for Left operand")
			};
			// valueType stays 0 unless the right operand is an attribute reference, where it
			// becomes 1. value and stringExpression stay null when the right side is skipped.
			int valueType = 0;
			string value = null;
			string stringExpression = null;

			// IsEmpty, IsNotEmpty and Within store no right-hand value, and a condition without a
			// right operand is handled the same way.
			if (!condition.ConditionOperator.IsIn(
				    ConditionOperator.IsEmpty,
				    ConditionOperator.IsNotEmpty,
				    ConditionOperator.Within) &&
			    (rawRightValue = condition.Right.FirstOrDefault()) != null)
			{
				if (rawRightValue.NodeType == NodeValueType.Attribute)
				{
					valueType = 1;
				}
				
				value = this.GetValue(rawRightValue);
				// Only Normal values are post-processed here. A null value from GetValue skips
				// this step.
				if (value != null && rawRightValue.NodeType == NodeValueType.Normal)
				{
					if (condition.ConditionOperator.IsIn(
						    ConditionOperator.Contains,
						    ConditionOperator.DoesNotContain))
					{
						// The Contains and DoesNotContain operators pass the value through Wrap
						// with "%".
						value = value.Wrap("%");
					}
					else if (Guid.TryParse(value, out var fragmentId) &&
					         this.wdDbHelper.TryGetFragmentId(leftSideItem.DataTypeConfiguration.DataDefinition, fragmentId, out var targetFragmentId))
					{
						value = targetFragmentId.ToString();
					}
				}

				if (rawRightValue.NodeType == NodeValueType.Attribute)
				{
					// For attribute references, Value holds the attribute id from GetValue.
					// ValueExpression holds the MxScript text T(parent).attribute built from the
					// same descriptor.
					stringExpression = this.GetDynamicAttributeExpression(((DynamicValueItemDescriptor)rawRightValue.Value).Items.LastOrDefault(), Syntax.MxScript);
				}
			}

			int @operator = GetOperator(condition.ConditionOperator);
			// The new fragment comes from the rule's clause collection and is filled in place.
			ComplianceRuleConditionClauseFragment clause = rule.ConditionClauses.CreateFragment();
			clause.Value = value;
			clause.Order = conditionOrder;
			clause.ClauseCondition = (int)clauseCondition;
			clause.Operator = @operator;
			clause.Group = groupIndex;
			clause.ConditionStart = 0;
			clause.AttributePath = attributePath;
			clause.AttributeId = attributeId;
			clause.ValueType = valueType;
			clause.ValueExpression = stringExpression;
		}

		/// <summary>
		/// Builds a text reference to a dynamic attribute. It throws when the item is null, has no
		/// parent data definition, or has a Value that is not a GUID. For a relation, the class
		/// part is the right-side class internal name; for a plain attribute it is the parent data
		/// definition id. Other schema objects give null.
		/// </summary>
		private string GetDynamicAttributeExpression(DynamicItemValue item, Syntax syntax)
		{
			string parentDdId = item?.ParentDataDefinition;
			if (string.IsNullOrEmpty(parentDdId) ||
			    !Guid.TryParse(item.Value, out var attributeId))
			{
				throw new PandoraException("Invalid Dynamic attribute expression in trigger condition");
			}

			// MxScript yields "T(class).attribute", and Json yields only the attribute internal
			// name.
			string format = syntax switch
			{
				Syntax.MxScript => "T({0}).{1}",
				Syntax.Json     => "{1}",
				_               => throw new NotSupportedException($"Syntax {syntax} is not supported for Dynamic attribute expression in trigger condition")
			};
			return this.schemaAttributeService.GetSchemaObjectOrDefault(attributeId) switch
			{
				RelationSchema relation => string.Format(format, relation.ClassRight.InternalName, relation.AttributeRight.InternalName),
				AttributeSchema attribute => string.Format(format, parentDdId, attribute.InternalName),
				_ => null
			};
		}

		/// <summary>
		/// Maps each supported workflow operator to a compliance rule operator code; any other
		/// operator throws NotSupportedException.
		/// </summary>
		private static int GetOperator(ConditionOperator conditionOperator)
		{
			return conditionOperator switch
			{
				ConditionOperator.Is => (int) ComplianceRuleRecordOperator.Equal,
				ConditionOperator.IsNot => (int) ComplianceRuleRecordOperator.NotEqual,
				ConditionOperator.IsEmpty => (int) ComplianceRuleRecordOperator.Empty,
				ConditionOperator.IsNotEmpty => (int) ComplianceRuleRecordOperator.NotEmpty,
				ConditionOperator.IsLessThan => (int) ComplianceRuleRecordOperator.Less,
				ConditionOperator.IsLessOrEqual => (int) ComplianceRuleRecordOperator.LessOrEqual,
				ConditionOperator.IsGreaterThan => (int) ComplianceRuleRecordOperator.Greater,
				ConditionOperator.IsGreaterOrEqual => (int) ComplianceRuleRecordOperator.GreaterOrEqual,
				ConditionOperator.Contains => (int) ComplianceRuleRecordOperator.Contains,
				ConditionOperator.DoesNotContain => (int) ComplianceRuleRecordOperator.NotContains,
				ConditionOperator.Within => (int) ComplianceRuleRecordOperator.In,
				_ => throw new NotSupportedException($"Operator {conditionOperator} is not supported for ComplianceRuleConditionClause")
			};
		}

		/// <summary>
		/// Converts the right operand to the string stored in the clause, chosen by node type.
		/// </summary>
		private string GetValue(ExpressionBuilderValueInfo rightSideValue)
		{
			switch (rightSideValue.NodeType)
			{
				case NodeValueType.Normal:
					ExpressionBuilderValue builderValue = rightSideValue.Value;
					var topValue = builderValue?.Value;
					StaticEntityReference entityReference = topValue?.ToStaticExpressionMemberEntityRefence();
					// An entity reference, when present, takes precedence, and its Id is stored.
					if (entityReference != null)
					{
						return entityReference.Id;
					}

					if (builderValue?.Type == ParameterDataType.Boolean)
					{
						// Boolean immutable value must be converted to int according to compliance rule conditions
						return topValue.ParseBool() ? "1" : "0";
					}

					// Other literals use ToString, so a null value yields null.
					return topValue?.ToString();

				case NodeValueType.Attribute:
					// The id comes from the last descriptor item, with Guid.Empty passed as
					// ParseGuid's fallback. The result is the attribute id as text, using the
					// right-side attribute for a relation, or null for any other schema object.
					SchemaObject linkSchemaObject =
						this.schemaAttributeService.GetSchemaObjectOrDefault(
							ConvertHelper.ParseGuid(((DynamicValueItemDescriptor)rightSideValue.Value).Items.LastOrDefault()?.Value, Guid.Empty));
					return linkSchemaObject switch
					{
						RelationSchema relation => relation.AttributeRight.Id.ToString(),
						AttributeSchema attribute => attribute.Id.ToString(),
						_ => null
					};

				case NodeValueType.Function:
					FunctionValue function = rightSideValue.Value.Function;
					// Only FromToday is handled. Any other function, or none, breaks out to the
					// ArgumentException at the end.
					if (function?.Name == "FromToday")
					{
						// ToDictionary throws on duplicate parameter names, and the indexers below
						// throw KeyNotFoundException when backward or daysOffset is missing.
						var functionParameters = function.Parameters.ToDictionary(
							p => p.Name,
							p => p.RawValue.FirstOrDefault()?.Value);
						// Only the exact text "true" marks the offset as going back in time.
						bool isPast = functionParameters["backward"]?.Value?.ToString() == "true";
						string dateDiffStr;
						if (int.TryParse(functionParameters["daysOffset"]?.Value?.ToString(), out var intDateDiff))
						{
							// A negative offset reverses the direction, zero never counts as past,
							// and only the absolute value is kept. With backward true, 5 gives "Today
							// - 5", while -5 gives "Today + 5".
							isPast = isPast ? intDateDiff > 0 : intDateDiff < 0;
							dateDiffStr = Math.Abs(intDateDiff).ToString();
						}
						else
						{
							// A non-numeric offset is read as a dynamic attribute in Json syntax,
							// giving a result such as "Today + attributeName".
							dateDiffStr = this.GetDynamicAttributeExpression(
								((DynamicValueItemDescriptor)functionParameters["daysOffset"])?.Items.LastOrDefault(),
								Syntax.Json);
						}

						string sign = isPast
							? "-"
							: "+";
						// With backward not "true" and daysOffset 7, this yields "Today + 7".
						return $"Today {sign} {dateDiffStr}";
					}

					break;
				default:
					// Unknown node types throw at once.
					throw new ArgumentOutOfRangeException(nameof(rightSideValue.NodeType));
			}

			throw new ArgumentException(nameof(rightSideValue.NodeType),
				$"Could not determine the value from {rightSideValue.NodeType} for ComplianceRuleConditionClause");
		}
	}
}
