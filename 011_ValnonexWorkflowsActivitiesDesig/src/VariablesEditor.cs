/*
 * Lets the user choose a workflow variable for an argument property through the BrowseVariables
 * dialog. ShowDialog gathers the VariablesEditorArgumentsAttribute, the optional
 * DescriptionAttribute and the RequiredArgument flag, then opens the browser owned by the designer
 * window. It writes the first selected item back inside one model editing scope. The two public
 * CreateBrowseVariablesWindow overloads build the same window for other callers without showing
 * it, one from a property value and one from an activity alone, each using an InOut arguments
 * attribute that it creates.
 */
using System.Activities;
using System.Activities.Presentation;
using System.Activities.Presentation.Converters;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.PropertyEditing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.BrowseObjects;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Common.Argument;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.BrowseObject;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.ContentRequest;
using Valnonex.Workflows.Activities.Design.Converters;

namespace Valnonex.Workflows.Activities.Design
{
    public class VariablesEditor : BaseDialogPropertyValueEditor
    {
        public override string EditToolTip
        {
            get { return Valnonex.Workflows.Activities.Design.Properties.Resources.EditVariableEditor; }
        }
        public override void ShowDialog(PropertyValue propertyValue, IInputElement commandSource)
        {
            VariablesEditorArgumentsAttribute objectAttributeEditorArguments;
            ModelItem activityModelItem;
            // The editor attribute is required and throws when missing; the description attribute
            // fetched next is optional, and that second call resolves the same activity again.
            PrepareIncomingData(propertyValue, out objectAttributeEditorArguments, out activityModelItem);
            DescriptionAttribute descriptionAttribute;
            PrepareIncomingData(propertyValue, out descriptionAttribute, out activityModelItem, false);

            objectAttributeEditorArguments.IsMandatory = IsAttributeUsed<RequiredArgumentAttribute>(activityModelItem, propertyValue.ParentProperty.PropertyName);
            objectAttributeEditorArguments.Description = descriptionAttribute == null ? null : descriptionAttribute.Description;
            var editWindow = CreateBrowseWindow(propertyValue, objectAttributeEditorArguments, activityModelItem, isReadOnly: IsReadOnly);
            editWindow.Title = Valnonex.Workflows.Activities.Design.Properties.Resources.VariablesBrowseTitle;

            SetOwnerWindow(activityModelItem, editWindow);

            if (editWindow.ShowDialog() == true)
            {
                object result = null;
                // Only the first selected item is used; an empty or null selection stores null.
                if (editWindow.ViewModel.Content != null && editWindow.ViewModel.Content.Any())
                {
                    result = editWindow.ViewModel.Content[0];
                }
                // The activity update and the property assignment run in one editing scope, so
                // they form a single change, and disposing the scope without Complete would revert
                // them.
                using (ModelEditingScope change = activityModelItem.BeginEdit())
                {
                    // The last argument is the first generic argument of the property type, so
                    // that type must be generic; for example, InArgument<string> gives string.
                    ArgumentFactoryProvider.SetValue(activityModelItem, result, propertyValue.ParentProperty.DisplayName, propertyValue.ParentProperty.PropertyType,
                                                     propertyValue.ParentProperty.PropertyType.GetGenericArguments()[0]);
                    propertyValue.Value = result;
                    change.Complete();
                }
            }

            editWindow.ViewModel = null;
        }

        /// <summary>
        /// Variant for callers that have a property value; mandatory comes from
        /// RequiredArgumentAttribute, and isPlaceHolderVariables defaults to true, which makes
        /// CreateBrowseWindow ignore the current value.
        /// </summary>
        public static BrowseVariables CreateBrowseVariablesWindow(PropertyValue propertyValue, bool isPlaceHolderVariables = true, bool isReadOnly = false)
        {
            var editorArgumentsAttribute = new VariablesEditorArgumentsAttribute(false, ArgumentDirection.InOut);

            ModelItem activityModelItem;
            PrepareIncomingData(propertyValue, out activityModelItem);
            editorArgumentsAttribute.IsMandatory = IsAttributeUsed<RequiredArgumentAttribute>(activityModelItem, propertyValue.ParentProperty.PropertyName);
            var browseWindow = CreateBrowseWindow(propertyValue, editorArgumentsAttribute, activityModelItem, isPlaceHolderVariables, isReadOnly);
            browseWindow.Title = Valnonex.Workflows.Activities.Design.Properties.Resources.VariablesBrowseTitle;

            SetOwnerWindow(activityModelItem, browseWindow);

            return browseWindow;
        }

        /// <summary>
        /// Variant without a property; no property name, display name or type is sent, and the
        /// selection is always marked mandatory.
        /// </summary>
        public static BrowseVariables CreateBrowseVariablesWindow(ModelItem activityModelItem, bool isPlaceHolderVariables = true, bool isReadOnly = false)
        {
            var editorArgumentsAttribute = new VariablesEditorArgumentsAttribute(false, ArgumentDirection.InOut);

            editorArgumentsAttribute.IsMandatory = true;
            var browseWindow = CreateBrowseWindow(null, editorArgumentsAttribute, activityModelItem, isPlaceHolderVariables, isReadOnly);
            browseWindow.Title = Valnonex.Workflows.Activities.Design.Properties.Resources.VariablesBrowseTitle;

            SetOwnerWindow(activityModelItem, browseWindow);

            return browseWindow;
        }

        /// <summary>
        /// Builds the content request and the view model. With no property, no current value, or
        /// isPlaceHolderVariables set, the window opens with empty content; otherwise a current
        /// value that is an Argument is preloaded as the single content item.
        /// </summary>
        private static BrowseVariables CreateBrowseWindow(PropertyValue propertyValue, VariablesEditorArgumentsAttribute objectAttributeEditorArguments,
                                                          ModelItem activityModelItem, bool isPlaceHolderVariables = false, bool isReadOnly = false)
        {
            BrowseVariables browseWindow = null;
            var genericRequest = new PropertyTypeContentRequest<VariablesEditorArgumentsAttribute, Argument>(
                null,
                objectAttributeEditorArguments,
                false,
                activityModelItem,
                propertyValue == null ? null : propertyValue.ParentProperty.PropertyName,
                propertyValue == null ? null : propertyValue.ParentProperty.DisplayName,
                propertyValue == null ? null : propertyValue.ParentProperty.PropertyType,
                isReadOnly);

            if ((propertyValue == null || propertyValue.Value == null) || isPlaceHolderVariables)
            {
                var viewModel = new VariablesBrowseObjectViewModel(genericRequest, isPlaceHolderVariables);
                browseWindow = new BrowseVariables(viewModel);
            }
            else
            {
                var value = propertyValue.Value;
                var argument = value as Argument;
                if (argument != null)
                {
                    genericRequest.Content = new List<Argument> { argument };
                    var viewModel = new VariablesBrowseObjectViewModel(genericRequest, isPlaceHolderVariables);
                    browseWindow = new BrowseVariables(viewModel);
                }
            }

            return browseWindow;
        }
    }
}
