/*
 * Lets a user pick an object attribute reference for a workflow activity property through a modal
 * browse dialog opened from the property grid. ShowDialog gets the editor arguments and the
 * activity model item, marks the arguments mandatory when the property carries
 * RequiredArgumentAttribute, and shows a browse window whose view model starts from a clone of the
 * current value. Only when the dialog is accepted with a non-empty selection does anything change.
 * In that case the first selected reference becomes the property value, and the activity's Result
 * property is rebound to an out argument for that reference's result variable, both inside one
 * model editing scope.
 */
using System;
using System.Linq;
using System.Activities;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.PropertyEditing;

using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.BrowseObjects;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.ContentRequest;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.BrowseObject;
using Valnonex.Workflows.Activities.Design.Properties;
using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Common;

namespace Valnonex.Workflows.Activities.Design
{
    using System.Windows;

    public class ObjectAttributeEditor : BaseDialogPropertyValueEditor
    {
        public override string EditToolTip
        {
            get { return Resources.EditObjectAttributeToolTip; }
        }

        public override void ShowDialog(PropertyValue propertyValue, IInputElement commandSource)
        {
            ObjectAttributeEditorArgumentsAttribute argumentedAttributes;
            ModelItem activityModelItem;
            PrepareIncomingData(propertyValue, out argumentedAttributes, out activityModelItem);

            // The mandatory flag is looked up by the name of the property being edited, so
            // RequiredArgumentAttribute must sit on that activity property itself.
            argumentedAttributes.IsMandatory = IsAttributeUsed<RequiredArgumentAttribute>(activityModelItem, propertyValue.ParentProperty.PropertyName);

            var browseAttributeWindow = CreateBrowseWindow(propertyValue, argumentedAttributes, activityModelItem, IsReadOnly);
            SetOwnerWindow(activityModelItem, browseAttributeWindow);

            browseAttributeWindow.Title = Resources.ObjectAttributeBrowseTitle;

            // ShowDialog returns a nullable bool, and only an explicit true applies a result;
            // false or null leave the property untouched.
            if (browseAttributeWindow.ShowDialog() == true)
            {
                if (browseAttributeWindow.ViewModel.Content != null && browseAttributeWindow.ViewModel.Content.Any() )
                {
                    // Both the Result rebinding and the Value assignment run inside this scope, so
                    // they commit together; an exception before Complete leaves the scope
                    // uncompleted when it is disposed.
                    using (ModelEditingScope activityEditingScope = activityModelItem.BeginEdit())
                    {
                        // Only the first selected entry is used. PrepareResult runs before the
                        // assignment, so Result is set before Value.
                        propertyValue.Value = PrepareResult(activityModelItem, browseAttributeWindow.ViewModel.Content[0]);
                        activityEditingScope.Complete();
                    }
                }
            }
            // The view model reference is cleared after the dialog closes, whatever the outcome.
            browseAttributeWindow.ViewModel = null;
        }

        private readonly WorkflowModelManager _workflowModelManager = new WorkflowModelManager();

        /// <summary>
        /// Sets the activity's Result to an out argument bound to the reference's
        /// ResultVariableName and ResultType, then returns the reference unchanged. It throws if
        /// the activity has no property named "Result", which stops the edit before Value is
        /// assigned.
        /// </summary>
        private ObjectAttributeReference PrepareResult(ModelItem activityModelItem, ObjectAttributeReference objectAttributeReference)
        {
            var resultActivityModelProperty = activityModelItem.Properties.Find("Result");

            if (resultActivityModelProperty == null)
            {
                throw new Exception("Activity does not have required property 'Result'");
            }

            var resultVar =
                _workflowModelManager.GetOutArgumentInstanceForVariable(objectAttributeReference.ResultVariableName, objectAttributeReference.ResultType);

            resultActivityModelProperty.SetValue(resultVar);

            return objectAttributeReference;
        }

        /// <summary>
        /// Combines two content requests in one view model: one over the attribute editor arguments
        /// and model item, and one property-name request for a related object described by the
        /// fixed schema descriptor below.
        /// </summary>
        private static BrowseObjectAttribute CreateBrowseWindow(PropertyValue propertyValue
            , ObjectAttributeEditorArgumentsAttribute objectAttributeEditorArguments
            , ModelItem activityModelItem
            , bool isReadOnly)
        {
            var contentRequest = new ModelItemArgumentContentRequest<ObjectAttributeEditorArgumentsAttribute, ObjectAttributeReference>(null
                , objectAttributeEditorArguments
                , false
                , activityModelItem
                , isReadOnly);


            var viewModel = new ObjectAttributeBrowseObjectViewModel(contentRequest,
                new PropertyNameContentRequest<RelatedObjectEditorArgumentsAttribute, ObjectReference>(new RelatedObjectEditorArgumentsAttribute(
            //SPSGlobalConfigurationType
            new SchemaObjectDescriptor(Guid.Empty,
                SchemaObjectType.Schema,
                "SPSGlobalConfigurationType")
                , null, false
                , true
                , true
                , false,
                false
                , null
                , true
                , true
                , null
                , true)
            , false, activityModelItem, null, null, false));

            // The cast requires the stored value to be an ObjectAttributeReference; any other type
            // throws InvalidCastException. The dialog works on a clone rather than on the stored
            // reference.
            if (propertyValue.Value != null)
            {
                var objectAttributeReference = (ObjectAttributeReference)propertyValue.Value;
                var clonedObjectAttributeReference = ObjectAttributeReferenceFactory.Clone(objectAttributeReference);

                contentRequest.Content = new System.Collections.Generic.List<ObjectAttributeReference>() { clonedObjectAttributeReference };

                // The dialog's expression starts from the clone's expression.
                viewModel.CurrentExpression = clonedObjectAttributeReference.Expression;
            }

            var browseAttributeWindow = new BrowseObjectAttribute(viewModel);

            return browseAttributeWindow;
        }
    }
}
