/*
 * Edits a pickup-value property of a status-update activity through a browse dialog, storing the
 * selection back on the property. ShowDialog reads NewStatus and SchemaType from the activity to
 * build the filter that limits which values can be picked. GetRequest turns the property's current
 * value into the list passed with the request. PrepareDictionary then rewrites InternalArguments
 * so that each variable or expression reference gets an argument keyed by the property name plus
 * its position.
 */
using System;
using System.Activities;
using System.Activities.Expressions;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Data;

using Valnonex.Data.Asql;
using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Design.ArgumentEditor;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.ContentRequest;
using Valnonex.Workflows.Activities.Design.Converters;

using Microsoft.VisualBasic.Activities;

using Activity = System.Activities.Activity;
using ModelItem = System.Activities.Presentation.Model.ModelItem;
using ModelProperty = System.Activities.Presentation.Model.ModelProperty;
using PropertyValue = System.Activities.Presentation.PropertyEditing.PropertyValue;

namespace Valnonex.Workflows.Activities.Design
{
    public class UpdateObjectStatusReasonPickupValueEditor : BaseDialogPropertyValueEditor
    {
        #region Constructors and Destructors

        public UpdateObjectStatusReasonPickupValueEditor()
        {
        }

        #endregion

        #region Public Properties

        public override string EditToolTip => Properties.Resources.EditPickupValueToolTip;

        #endregion

        #region Methods

        protected override IValueConverter CreateDisplayValueConverter()
        {
            return new PickupReferenceToDisplayStringConverter();
        }

        public override void ShowDialog(PropertyValue propertyValue, IInputElement commandSource)
        {
            var isMultiSelect =
                PrepareIncomingData(propertyValue, out PickupEditorArgumentsAttribute args, out ModelItem activityModelItem);
            // For an inactive argument only a message is shown and the dialog is not opened.
            if (args != null && args.IsInactive)
            {
                ShowInActiveMessage(args);
            }
            else
            {
                var isValid = false;
                // -1 means no static NewStatus was found; the filter choice below tests
                // initialValue >= 0.
                var initialValue = -1;
                var schemaType = string.Empty;

                args.AllowStatic = true;

                // A null NewStatus or SchemaType is skipped, so a later non-null one is still
                // read and can make the filter valid.
                foreach (var prop in activityModelItem.Properties)
                {
                    if (prop.Name.EqualsOrdIgnoreCase("NewStatus"))
                    {
                        if (prop.ComputedValue == null)
                        {
                            continue;
                        }
                        isValid = true;

                        var staticReference = prop.ComputedValue as StaticPickupReference;

                        if (staticReference != null)
                        {
                            // Only a static reference supplies a number. A non-null NewStatus of
                            // another kind still marks the input valid but leaves initialValue at
                            // -1, so the schema-type filter is used instead.
                            initialValue = (int)staticReference.Value;
                        }
                    }
                    else if (prop.Name.EqualsOrdIgnoreCase("SchemaType"))
                    {
                        if (prop.ComputedValue == null)
                        {
                            continue;
                        }
                        isValid = true;
                        // A SchemaType value that is not a string becomes null through the
                        // as-cast.
                        schemaType = prop.ComputedValue as string;
                    }
                }

                // With neither NewStatus nor SchemaType set, no dialog is shown and the value is
                // unchanged.
                if (!isValid)
                {
                    return;
                }

                // Whether a value is mandatory is taken from RequiredArgumentAttribute on the
                // edited property, looked up by its name.
                args.IsMandatory = IsAttributeUsed<RequiredArgumentAttribute>(
                    activityModelItem,
                    propertyValue.ParentProperty.PropertyName);

                var request = GetRequest(propertyValue, args, activityModelItem, isMultiSelect, IsReadOnly);

                if (initialValue >= 0)
                {
                    // With a static status, the filter keeps values tied to a status entry whose
                    // value equals the chosen one; for initialValue 3 the query ends with "S.Value
                    // = 3".
                    request.EditorArguments.Filter =
                        $"EXISTS(SUBQUERY(SPSCommonPickupObjectStatus as S, S.ID, S.Value = base.State AND s.StateGroup = base.StateGroup AND S.Value = {initialValue}))";
                }
                else
                {
                    // Each single quote is doubled so the type name stays inside the quoted
                    // literal; for example, a'b becomes a''b.
                    var escapedSchemaType = schemaType?.Replace("'", "''");
                    request.EditorArguments.Filter =
                        $"EXISTS(SUBQUERY([Schema-MetaInfo] AS M, M.ID, M.Name = 'StateGroup' AND CAST(M.Value, integer) = base.StateGroup AND EXISTS(SUBQUERY(BasicSchemaObjectType AS B, B.ID, B.ID = M.BelongsToType AND B.Name = '{escapedSchemaType}'))))";
                }

                // A null result leaves both the property and InternalArguments unchanged.
                var pickupValues = ArgumentEditor.BrowsePickupValue.BrowsePickupValue.GetPickupValues(request);

                if (pickupValues != null)
                {
                    PrepareDictionary(propertyValue, activityModelItem, isMultiSelect, pickupValues);
                    // Multi-select stores the whole list; single-select stores the first item, or
                    // null for an empty list.
                    propertyValue.Value = isMultiSelect ? pickupValues : pickupValues.Any() ? pickupValues[0] : null as object;
                }
            }
        }

        /// <summary>
        /// Normalises the current value into a list of references. It accepts an InArgument
        /// wrapping a Literal of a list or of a single reference, or a bare list or single
        /// reference. Any other value, including an InArgument with a non-literal expression,
        /// passes null.
        /// </summary>
        private static PropertyNameContentRequest<PickupEditorArgumentsAttribute, PickupReference> GetRequest(
            PropertyValue propertyValue,
            PickupEditorArgumentsAttribute args,
            ModelItem activity,
            bool isArray,
            bool isReadOnly)
        {
            var value = propertyValue.Value;
            IList<PickupReference> values = null;

            if (value != null)
            {
                var argument = value as InArgument;

                if (argument != null)
                {
                    var literal = argument.Expression as Literal<IList<PickupReference>>;
                    if (literal != null)
                    {
                        values = literal.Value;
                    }

                    var arg = argument.Expression as Literal<PickupReference>;
                    if (arg != null)
                    {
                        values = new List<PickupReference> { arg.Value };
                    }
                }
                else
                {
                    var list = value as IList<PickupReference>;

                    if (list != null)
                    {
                        values = list;
                    }

                    var arg = value as PickupReference;
                    if (arg != null)
                    {
                        values = new List<PickupReference> { arg };
                    }
                }
            }

            return new PropertyNameContentRequest<PickupEditorArgumentsAttribute, PickupReference>(
                values,
                args,
                isArray,
                activity,
                propertyValue.ParentProperty.PropertyName,
                propertyValue.ParentProperty.DisplayName,
                isReadOnly);
        }

        /// <summary>
        /// Removes every InternalArguments key that begins with the property name, then adds one
        /// entry per variable or expression reference. The index counts every value, static ones
        /// included, so keys can skip numbers. For example, values [static, variable, expression]
        /// on property "P" give keys P1 and P2, and P0 is unused.
        /// </summary>
        private static void PrepareDictionary(
            PropertyValue propertyValue,
            ModelItem activityModelItem,
            bool isMultiSelect,
            IList<PickupReference> values)
        {
            if (values != null)
            {
                var propertyName = propertyValue.ParentProperty.PropertyName;

                var argumentsProperty = activityModelItem.Properties["InternalArguments"];

                if (argumentsProperty == null || argumentsProperty.Dictionary == null)
                {
                    throw new Exception(
                        "The edited activity does not have 'InternalArguments' property of the IDictionary<string, InArgument> type");
                }

                // Keys are copied into an array before removal so the dictionary is not modified
                // while it is being enumerated.
                var outItems = argumentsProperty.Dictionary
                    .Where(p => p.Key.ToString().StartsWith(propertyName))
                    .Select(p => p.Key).ToArray();

                foreach (var item in outItems)
                {
                    argumentsProperty.Dictionary.Remove(item);
                }

                var index = 0;

                foreach (var argument in values)
                {
                    var variable = argument as InputVariablePickupReference;

                    if (variable != null)
                    {
                        // A variable reference becomes a Visual Basic expression over the
                        // variable's name, typed IEnumerable<int> in multi-select and int
                        // otherwise.
                        var inArg = isMultiSelect
                            ? (InArgument)new InArgument<System.Collections.Generic.IEnumerable<int>>(
                                new VisualBasicValue<System.Collections.Generic.IEnumerable<int>>(
                                    variable.Name))
                            : new InArgument<int>(new VisualBasicValue<int>(variable.Name));

                        // Storing the key on the reference links it to its InternalArguments
                        // entry.
                        variable.ArgumentKey = propertyName + index;
                        argumentsProperty.Dictionary.Add(variable.ArgumentKey, inArg);
                    }
                    else
                    {
                        var argVariable = argument as ExpressionPickupReference;

                        if (argVariable != null)
                        {
                            // An expression reference already carries its own argument, which is
                            // added unchanged under the positional key.
                            argVariable.ArgumentKey = propertyName + index;
                            argumentsProperty.Dictionary.Add(argVariable.ArgumentKey, argVariable.Argument);
                        }
                    }

                    index++;
                }
            }
        }

        #endregion
    }
}
