/*
 * Edits a property whose value is one or more PickupReference entries, chosen through the
 * BrowsePickupValue dialog. ShowDialog reads the editor attribute and the collection flag through
 * the base helpers, packs the current value into a content request and opens the browser. The
 * attribute's optional changing handler can then veto the choice. Accepted picks are first
 * mirrored into the activity's InternalArguments dictionary, which also stamps each pick with its
 * ArgumentKey; only then are they written to the property, after which the changed handler is
 * notified.
 */
using System;
using System.Activities;
using System.Activities.Expressions;
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.PropertyEditing;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.BrowsePickupValue;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.ContentRequest;
using Valnonex.Workflows.Activities.Design.Converters;
using Valnonex.Workflows.Activities.Design.Properties;
using Valnonex.Workflows.Activities.Common.Data;
using Microsoft.VisualBasic.Activities;

namespace Valnonex.Workflows.Activities.Design
{
    public class PickupValueEditor : BaseDialogPropertyValueEditor
    {
        #region Constructors

        public PickupValueEditor()
        {
        }

        #endregion Constructors

        #region Methods

        public override string EditToolTip
        {
            get { return Valnonex.Workflows.Activities.Design.Properties.Resources.EditPickupValueToolTip; }
        }

        protected override IValueConverter CreateDisplayValueConverter()
        {
            return new PickupReferenceToDisplayStringConverter();
        }

        public override void ShowDialog(PropertyValue propertyValue, IInputElement commandSource)
        {
            PickupEditorArgumentsAttribute objectArguments;
            ModelItem activity;
            var isArray = PrepareIncomingData(propertyValue, out objectArguments, out activity);

            // An inactive property only shows its message and leaves the value untouched.
            if (objectArguments != null && objectArguments.IsInactive)
            {
                ShowInActiveMessage(objectArguments);
                return;
            }

            // IsMandatory is recomputed on the attribute instance each time the dialog opens, from
            // whether the property carries RequiredArgumentAttribute.
            objectArguments.IsMandatory = IsAttributeUsed<RequiredArgumentAttribute>(activity, propertyValue.ParentProperty.PropertyName);

            // The old value is kept so the changing and changed handlers can compare it with the
            // new one.
            var value = propertyValue.Value;

            var request = GetRequest(propertyValue, objectArguments, activity, isArray, IsReadOnly);

            var pickups = BrowsePickupValue.GetPickupValues(request);

            // A null result applies nothing, but an empty list still goes through, giving null for
            // a single-value property and an empty list for a collection.
            if (pickups == null)
                return;

            // Single-value properties get the first pick or null, and collection properties get
            // the whole list; for example, picks [A, B] give A when isArray is false and [A, B]
            // when it is true.
            var model = !isArray ? pickups.Any() ? (object)pickups[0] : null : pickups;

            if (objectArguments.PropertyValueChangingHandler != null)
            {
                // When the handler returns false, the edit is cancelled before InternalArguments
                // or the property are changed.
                var accepted = objectArguments.PropertyValueChangingHandler(propertyValue.ParentProperty.PropertyName, activity, model, value);
                if (!accepted)
                {
                    return;
                }
            }

            // This must run before the assignment because it sets ArgumentKey on each pick, and
            // model refers to those same pick objects, so the stored value already carries the new
            // keys.
            PrepareDictionary(propertyValue, activity, isArray, pickups);

            propertyValue.Value = model;

            // The final flag compares the old and new values by reference, so it is true only when
            // the same object is stored again.
            if (objectArguments.PropertyValueChangedHandler != null)
                objectArguments.PropertyValueChangedHandler(propertyValue.ParentProperty.PropertyName, activity, model, value, model == value);
        }

        /// <summary>
        /// Normalises the current property value into a list for the browser. It accepts an
        /// InArgument whose expression is a literal list or a single literal, or a bare list or
        /// single PickupReference. Anything else, including null, leaves the content null.
        /// </summary>
        private static PropertyNameContentRequest<PickupEditorArgumentsAttribute, PickupReference> GetRequest(PropertyValue propertyValue,
                                                                                                              PickupEditorArgumentsAttribute args,
                                                                                                              ModelItem activity,
                                                                                                              bool isArray,
                                                                                                              bool isReadOnly)
        {
            var value = propertyValue.Value;
            IList<PickupReference> pickups = null;

            if (value != null)
            {
                var inArgument = value as InArgument;
                if (inArgument != null)
                {
                    var literalList = inArgument.Expression as Literal<IList<PickupReference>>;
                    if (literalList != null)
                    {
                        pickups = literalList.Value;
                    }

                    var literal = inArgument.Expression as Literal<PickupReference>;
                    if (literal != null)
                    {
                        pickups = new List<PickupReference> { literal.Value };
                    }
                }
                else
                {

                    var plist = value as IList<PickupReference>;
                    if (plist != null)
                    {
                        pickups = plist;
                    }

                    var pone = value as PickupReference;
                    if (pone != null)
                    {
                        pickups = new List<PickupReference> { pone };
                    }
                }
            }

            return new PropertyNameContentRequest<PickupEditorArgumentsAttribute, PickupReference>(
                pickups,
                args,
                isArray,
                activity,
                propertyValue.ParentProperty.PropertyName,
                propertyValue.ParentProperty.DisplayName,
                isReadOnly);
        }

        /// <summary>
        /// Rebuilds the InternalArguments entries that belong to this property, keyed by the
        /// property name plus a position index; for example, property Targets with three picks
        /// yields Targets0, Targets1 and Targets2. A null list leaves the dictionary untouched, and
        /// a missing or non-dictionary InternalArguments property throws.
        /// </summary>
        private static void PrepareDictionary(PropertyValue propertyValue, ModelItem activityModelItem, bool isMultiSelect, IList<PickupReference> values)
        {
            if (values != null)
            {
                var internalArguments = activityModelItem.Properties["InternalArguments"];
                if (internalArguments == null || internalArguments.Dictionary == null)
                    throw new Exception("The edited activity does not have 'InternalArguments' property of the IDictionary<string, InArgument> type");

                var id = propertyValue.ParentProperty.PropertyName;

                //clear previous inmodel-keys
                var existingKeys = internalArguments.Dictionary.Where(p => { var k = p.Key.ToString(); return k.StartsWith(id) && k.Length > id.Length && k.Substring(id.Length).All(char.IsDigit); }).Select(p => p.Key).ToArray();

                // The keys were copied into an array first because the dictionary is modified
                // here. Only the name followed by one or more digits matches, so for Targets the
                // keys Targets0 and Targets12 are removed while Targets and TargetsFilter are
                // kept.
                foreach (var existingKey in existingKeys)
                {
                    internalArguments.Dictionary.Remove(existingKey);
                }

                //add current
                var count = 0;

                // count advances for every pick, including picks of neither kind handled below, so
                // indices follow list position and may have gaps.
                foreach (var pickupValue in values)
                {
                    var inputArgument = pickupValue as InputVariablePickupReference;
                    if (inputArgument != null)
                    {
                        InArgument arg;
                        // A single-value property binds the variable by name as a VisualBasic int
                        // expression; a multi-select property binds it as IEnumerable<int>.
                        if (!isMultiSelect)
                        {
                            arg = new InArgument<int>(new VisualBasicValue<int>(inputArgument.Name));
                        }
                        else
                        {
                            arg = new InArgument<IEnumerable<int>>(new VisualBasicValue<IEnumerable<int>>(inputArgument.Name));
                        }

                        inputArgument.ArgumentKey = id + count.ToString();

                        internalArguments.Dictionary.Add(inputArgument.ArgumentKey, arg);
                    }
                    else
                    {
                        // Expression picks carry their own InArgument, which is stored as is under
                        // the positional key.
                        var expressionArgument = pickupValue as ExpressionPickupReference;
                        if (expressionArgument != null)
                        {
                            expressionArgument.ArgumentKey = id + count.ToString();
                            internalArguments.Dictionary.Add(expressionArgument.ArgumentKey, expressionArgument.Argument);
                        }
                    }

                    count++;
                }
            }
        }

        #endregion Methods
    }
}
