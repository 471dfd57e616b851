using System;
using System.Activities;
using System.Activities.Expressions;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.PropertyEditing;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Microsoft.VisualBasic.Activities;
using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.BrowseObjects;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.ContentRequest;
using Valnonex.Workflows.Activities.Design.Converters;

namespace Valnonex.Workflows.Activities.Design
{
    /// <summary>
    /// Property editor that lets the user pick object references (static objects, a query, a
    /// variable or an expression) and stores them both as the property value and, for variable
    /// and expression picks, as keyed entries in the activity's InternalArguments dictionary.
    /// </summary>
    public class ObjectReferenceEditor : BaseDialogPropertyValueEditor
    {
        public override void ShowDialog(PropertyValue propertyValue, IInputElement commandSource)
        {
            var isArray = PrepareIncomingData(propertyValue, out RelatedObjectEditorArgumentsAttribute editorArguments, out ModelItem activity);

            if (editorArguments.IsInactive)
            {
                ShowInActiveMessage(editorArguments);
                return;
            }

            editorArguments.IsMandatory = IsAttributeUsed<RequiredArgumentAttribute>(activity, propertyValue.ParentProperty.PropertyName);

            var oldValue = propertyValue.Value;
            var request = new PropertyNameContentRequest<RelatedObjectEditorArgumentsAttribute, ObjectReference>(
                GetObjectReferences(oldValue),
                editorArguments,
                isArray,
                activity,
                propertyValue.ParentProperty.PropertyName,
                propertyValue.ParentProperty.DisplayName,
                IsReadOnly);

            var viewModel = new BrowseObjectReferenceViewModel(request);
            var window = new BrowseObjectReference(viewModel);
            SetOwnerWindow(activity, window);
            var result = window.ShowDialog();

            // Cancelling leaves the property untouched; confirming with no pick clears it.
            if (result != true)
                return;

            IList<ObjectReference> references = viewModel.DynamicContent?.Content ?? new List<ObjectReference>();
            var model = !isArray ? references.FirstOrDefault() : (object)references.ToList();

            if (editorArguments.PropertyValueChangingHandler != null &&
                !editorArguments.PropertyValueChangingHandler(propertyValue.ParentProperty.PropertyName, activity, model, oldValue))
                return;

            var internalArguments = activity.Properties["InternalArguments"];
            if (internalArguments?.Dictionary != null)
            {
                var propertyName = propertyValue.ParentProperty.PropertyName;
                // Entries of an earlier pick for this property are dropped before the new ones are
                // added under the same keys.
                var existingKeys = internalArguments.Dictionary.Where(p => p.Key.ToString().StartsWith(propertyName)).Select(p => p.Key).ToArray();
                foreach (var existingKey in existingKeys)
                    internalArguments.Dictionary.Remove(existingKey);

                for (int index = 0; index < references.Count; index++)
                    ProcessObjectReference(activity, propertyName, internalArguments, index, references[index]);
            }

            propertyValue.Value = model;

            editorArguments.PropertyValueChangedHandler?.Invoke(propertyValue.ParentProperty.PropertyName, activity, model, oldValue, model == oldValue);
        }

        protected override IValueConverter CreateDisplayValueConverter()
        {
            return new ArgumentToDisplayStringModelItemConverter();
        }

        /// <summary>
        /// Stores the argument a variable or expression pick needs at run time under the property
        /// name plus the pick's index, and writes that key back onto the pick. A variable feeds a
        /// Guid, or an IEnumerable of Guid when the property takes several objects.
        /// </summary>
        protected virtual void ProcessObjectReference(ModelItem activityModelItem, string propertyName, ModelProperty internalArguments, int index, ObjectReference objectReference)
        {
            if (internalArguments?.Dictionary == null)
                return;

            var key = propertyName + index;
            if (objectReference is InputVariableObjectReference variableReference)
            {
                var isMultiple = activityModelItem.Properties[propertyName]?.PropertyType is Type type &&
                                 typeof(System.Collections.IEnumerable).IsAssignableFrom(type) && type != typeof(string);
                InArgument argument = isMultiple
                    ? (InArgument)new InArgument<IEnumerable<Guid>>(new VisualBasicValue<IEnumerable<Guid>>(variableReference.Expression))
                    : new InArgument<Guid>(new VisualBasicValue<Guid>(variableReference.Expression));
                variableReference.ArgumentKey = key;
                internalArguments.Dictionary.Add(key, argument);
            }
            else if (objectReference is ExpressionObjectReference expressionReference)
            {
                expressionReference.ArgumentKey = key;
                internalArguments.Dictionary.Add(key, expressionReference.Argument);
            }
        }

        /// <summary>
        /// Normalises the current value, an InArgument around a literal or a raw reference or
        /// list, into a list for the dialog; any other shape gives null.
        /// </summary>
        private static IList<ObjectReference> GetObjectReferences(object value)
        {
            if (value is InArgument inArgument)
            {
                if (inArgument.Expression is Literal<IList<ObjectReference>> literalList)
                    return literalList.Value;
                if (inArgument.Expression is Literal<ObjectReference> literal)
                    return new List<ObjectReference> { literal.Value };
                return null;
            }

            if (value is IEnumerable<ObjectReference> list)
                return list.ToList();
            if (value is ObjectReference single)
                return new List<ObjectReference> { single };
            return null;
        }
    }
}
