/*
 * Implements a workflow designer property editor that opens a modal dialog for configuring object
 * attributes and writes the result back to the edited property as a configuration object.
 * ShowDialog checks that the argument is active and builds the window for one of three modes
 * through CreateEditWindow. When the dialog is accepted, it converts the view model with
 * GetObjectConfiguration, GetAddFragments or GetUpdateFragments. Those builders pass each
 * attribute through GetAttribute and each scope through GetUpdateRemoveConfiguration, and return
 * null where nothing was set. Whether or not the dialog is accepted, ClearViewModels then nulls
 * attribute slots and browse view models before the window's view model is dropped.
 */
using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Common.Data.ManageObjects;
using Valnonex.Workflows.Activities.Design.ArgumentEditor;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Data;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Data;
using Valnonex.Workflows.Activities.Design.Properties;
using System;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.PropertyEditing;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Valnonex.Workflows.Activities.Design
{
    /// <summary>
    /// Dialog-based value editor whose result type depends on the mode carried by
    /// ObjectConfigurationArgumentsAttribute: ObjectConfiguration, AddFragments or UpdateFragments.
    /// </summary>
    public class ObjectConfigurationEditor : BaseDialogPropertyValueEditor
    {
        public ObjectConfigurationEditor()
        {
            // The inline template comes from the shared argument editor resources, so the key must
            // exist in that dictionary; a missing key or another type leaves the template null
            // because of the "as" cast.
            InlineEditorTemplate = ArgumentEditorResources.GetResources()["ObjectConfigurationEditorInlineTemplate"] as DataTemplate;
        }

        /// <summary>
        /// Designer entry point. It resolves the model item and the editor arguments, then
        /// delegates to the public overload that does the real work.
        /// </summary>
        public override void ShowDialog(PropertyValue propertyValue, System.Windows.IInputElement commandSource)
        {
            var modelItem = GetModelItem(propertyValue);
            ObjectConfigurationArgumentsAttribute arguments;
            ModelItem activityModelItem;
            // PrepareIncomingData supplies the arguments attribute that selects the dialog mode
            // and decides whether the editor is inactive.
            PrepareIncomingData(propertyValue, out arguments, out activityModelItem);

            // The model item from GetModelItem is the one that is passed on, and CreateEditWindow
            // reads SchemaType or DataDefinition from it.
            ShowDialog(propertyValue, modelItem, arguments);
        }

        /// <summary>
        /// Runs the whole edit cycle: inactive check, window creation, modal display, conversion of
        /// the accepted view model, and cleanup.
        /// </summary>
        public void ShowDialog(PropertyValue propertyValue, ModelItem activityModelItem, ObjectConfigurationArgumentsAttribute arguments)
        {
            // An inactive argument only shows a message, and the property value is left untouched.
            if (arguments.IsInactive)
            {
                ShowInActiveMessage(arguments);
                return;
            }

            var window = CreateEditWindow(propertyValue, activityModelItem, arguments, IsReadOnly);
            // CreateEditWindow returns null after it has already shown a message about a missing
            // SchemaType or DataDefinition, so nothing else happens here.
            if (window == null) return;

            SetOwnerWindow(activityModelItem, window);
            var result = window.ShowDialog();
            // ShowDialog returns a nullable bool; only an explicit true writes back, so a
            // cancelled or closed dialog keeps the previous value.
            if (result == true)
            {
                // Each branch builds the value shape that matches the cast CreateEditWindow used
                // when it loaded the existing value for that mode.
                if (window.ViewModel.Mode == ObjectAttributesMode.UpdateConfigurationItem ||
                    window.ViewModel.Mode == ObjectAttributesMode.UpdateConfigurationItemAttributes)
                {
                    var configuration = GetObjectConfiguration(window.ViewModel);
                    // The processor runs before the assignment, so it sees the configuration being
                    // stored together with the full configuration item from the view model.
                    new InternalArgumentProcessor(propertyValue, activityModelItem).Process(configuration, window.ViewModel.FullConfigurationItem);
                    // Assigning Value is what commits the edit to the designer model.
                    propertyValue.Value = configuration;
                }
                else if (window.ViewModel.Mode == ObjectAttributesMode.AddMultifragments)
                {
                    // The root view model itself is treated as the add set here; if no attribute
                    // yields anything, GetAddFragments returns null and the property is set to
                    // null.
                    var configuration = GetAddFragments(window.ViewModel);
                    var argmentProcessor = new InternalArgumentProcessor(propertyValue, activityModelItem);
                    // Processing uses the processor's own initial prefix and the schema data
                    // definition of the dialog's view model.
                    argmentProcessor.Process(argmentProcessor.InitialPrefix, window.ViewModel.SchemaDataDefinition, configuration);
                    propertyValue.Value = configuration;
                }
                else if (window.ViewModel.Mode == ObjectAttributesMode.UpdateMultiFragments)
                {
                    // Returns null when no attribute produced a value, which then clears the
                    // property.
                    var configuration = GetUpdateFragments(window.ViewModel);
                    var argmentProcessor = new InternalArgumentProcessor(propertyValue, activityModelItem);
                    argmentProcessor.Process(argmentProcessor.InitialPrefix, window.ViewModel.SchemaDataDefinition, configuration);
                    propertyValue.Value = configuration;
                }
            }
            // Cleanup runs on both the accepted and the cancelled path, after conversion has read
            // everything it needs from the view model.
            ClearViewModels(window.ViewModel);
            window.ViewModel = null;
        }

        /// <summary>
        /// Walks the same groups that GetObjectConfiguration uses and releases their view models.
        /// Attributes whose Operation is None are not grouped, so they are not erased here.
        /// </summary>
        private void ClearViewModels(ObjectAttributesViewModel viewModel)
        {
            var configuration = new ObjectConfiguration();
            configuration.Fragments = new List<BaseFragment>();

            // Grouping by DataDefinition gives one group per target definition, so a
            // multi-fragment attribute is handled once per definition.
            var dataDefinitionGroup = viewModel.Attributes
                .Where(attribute => attribute.Operation != AttributeOperation.None)
                .GroupBy(attribute => attribute.DataDefinition)
                .Select(g => g);

            foreach (var group in dataDefinitionGroup)
            {
                ClearViewModelsByDataDefinition(group.ToList());
            }
        }

        /// <summary>
        /// The first attribute of a group decides how the whole group is released, the same rule
        /// GetFragment uses.
        /// </summary>
        private void ClearViewModelsByDataDefinition(IList<ObjectAttributeViewModel> attributes)
        {
            if (attributes == null || !attributes.Any())
                return;

            // The group is known to be non-empty here, so First cannot throw.
            var attribute = attributes.First();
            if (attribute.Value is MultiFragmentAttributeViewModel)
            {
                ClearViewModelMultiFragment((MultiFragmentAttributeViewModel)attribute.Value);
            }
            else
                ClearViewModelSingleFragment(attributes);
        }

        /// <summary>
        /// An empty multi-fragment is skipped. The add and update sets are erased, and the remove
        /// set is left alone.
        /// </summary>
        private void ClearViewModelMultiFragment(MultiFragmentAttributeViewModel multiFragmentAttributeViewModel)
        {
            if (multiFragmentAttributeViewModel.IsEmpty)
                return;

            if (multiFragmentAttributeViewModel.AddObjectAttributes != null)
            {
                var count = multiFragmentAttributeViewModel.AddObjectAttributes.AllAttributes.Count();
                // Slots are set to null from the last index down to zero; the list keeps its
                // length.
                for (var i = count - 1; i > -1; i--)
                {
                    multiFragmentAttributeViewModel.AddObjectAttributes.AllAttributes[i] = null;
                }

                // EraseViewModel then walks the same list, which by now holds only null slots.
                EraseViewModel(multiFragmentAttributeViewModel.AddObjectAttributes.AllAttributes);
            }

            if (multiFragmentAttributeViewModel.UpdateObjectAttributes != null)
            {
                EraseViewModel(multiFragmentAttributeViewModel.UpdateObjectAttributes.AllAttributes);
            }
        }

        /// <summary>
        /// Nulls every slot of the list, from the end to the start. Before that, each
        /// multi-relation attribute's browse view model is detached, with its dynamic content
        /// cleared first. A list with zero entries is left unchanged.
        /// </summary>
        private static void EraseViewModel(IList<ObjectAttributeViewModel> allAttributes)
        {
            var count = allAttributes.Count();
            if (count > 0)
            {
                for (var i = count - 1; i > -1; i--)
                {
                    // The null check is needed because earlier passes may already have nulled
                    // slots.
                    if (allAttributes[i] != null && allAttributes[i].Value is MultiRelationAttributeViewModel)
                    {
                        var value = allAttributes[i].Value as MultiRelationAttributeViewModel;

                        if (value.BrowseViewModel != null && value.BrowseViewModel.ViewModel != null)
                        {
                            // DynamicContent is cleared before the inner view model is dropped, so
                            // the content no longer hangs off the browse view model.
                            value.BrowseViewModel.ViewModel.DynamicContent = null;
                            value.BrowseViewModel.ViewModel = null;
                        }

                        value.BrowseViewModel = null;
                    }
                    allAttributes[i] = null;
                }
            }
        }

        /// <summary>
        /// For single fragments, releasing the view models only means erasing the group's attribute
        /// list.
        /// </summary>
        private void ClearViewModelSingleFragment(IList<ObjectAttributeViewModel> attributes)
        {
            var fragment = new SingleFragment();
            fragment.Attributes = new List<BaseAttribute>();

            EraseViewModel(attributes);
        }

        /// <summary>
        /// Builds an ObjectConfiguration holding one fragment per DataDefinition among the
        /// attributes whose Operation is not None. If every attribute is None, Fragments is an
        /// empty list, not null.
        /// </summary>
        private ObjectConfiguration GetObjectConfiguration(ObjectAttributesViewModel viewModel)
        {
            var configuration = new ObjectConfiguration();
            configuration.Fragments = new List<BaseFragment>();

            // LINQ GroupBy keeps groups in the order their keys first appear, so fragment order
            // follows the view model's attribute order.
            var dataDefinitionGroup = viewModel.Attributes
                .Where(attribute => attribute.Operation != AttributeOperation.None)
                .GroupBy(attribute => attribute.DataDefinition)
                .Select(g => g);

            foreach (var group in dataDefinitionGroup)
            {
                var fragment = GetFragment(group.Key, group.ToList());
                if (fragment != null)
                {
                    configuration.Fragments.Add(fragment);
                }
            }

            return configuration;
        }

        /// <summary>
        /// Returns null for an empty group or for an empty multi-fragment. Otherwise it returns a
        /// fragment tagged with the group's DataDefinition key.
        /// </summary>
        private BaseFragment GetFragment(string dataDefinition, IList<ObjectAttributeViewModel> attributes)
        {
            if (attributes == null || !attributes.Any())
                return null;

            BaseFragment fragment;
            // Only the first attribute is checked for a multi-fragment value; the group is assumed
            // to share one kind.
            var attribute = attributes.First();
            if (attribute.Value is MultiFragmentAttributeViewModel)
            {
                fragment = GetMultiFragment((MultiFragmentAttributeViewModel)attribute.Value);
                if (fragment == null)
                    return null;
            }
            else
            {
                // A single fragment is always returned, even if GetAttribute dropped every
                // attribute and the list ends up empty.
                fragment = GetSingleFragment(attributes);
            }

            fragment.DataDefinition = dataDefinition;
            return fragment;
        }

        /// <summary>
        /// Each of the three parts can be null on its own. For example, an add set with values plus
        /// an untouched update set gives AddFragments set and UpdateFragments null.
        /// </summary>
        private MultiFragment GetMultiFragment(MultiFragmentAttributeViewModel multiFragmentAttributeViewModel)
        {
            if (multiFragmentAttributeViewModel.IsEmpty)
                return null;

            var multiFragment = new MultiFragment();
            multiFragment.AddFragments = GetAddFragments(multiFragmentAttributeViewModel.AddObjectAttributes);
            multiFragment.UpdateFragments = GetUpdateFragments(multiFragmentAttributeViewModel.UpdateObjectAttributes);
            multiFragment.RemoveFragments = GetRemoveFragments(multiFragmentAttributeViewModel.RemoveObjectAttributes);

            return multiFragment;
        }

        private AddFragments GetAddFragments(ObjectAttributesViewModel addObjectAttributes)
        {
            if (addObjectAttributes == null)
                return null;

            var configuration = new AddFragments();
            configuration.Items = new List<SingleFragment>();

            // Unlike GetObjectConfiguration, this groups all attributes; GetAttribute still drops
            // those with operation None or a null value. For example, DataDefinitions A, A and B
            // where B's value is null give one item holding two attributes.
            var dataDefinitionGroup = addObjectAttributes.Attributes.GroupBy(attribute => attribute.DataDefinition).Select(g => g);
            foreach (var group in dataDefinitionGroup)
            {
                var fragment = new SingleFragment();
                fragment.Attributes = new List<BaseAttribute>();
                foreach (var objectAttributeViewModel in group)
                {
                    var attribute = GetAttribute(objectAttributeViewModel);
                    if (attribute != null)
                    {
                        fragment.Attributes.Add(attribute);
                    }
                }

                // Groups that produced no attributes are left out, so no empty SingleFragment is
                // stored.
                if (fragment.Attributes.Count > 0)
                {
                    configuration.Items.Add(fragment);
                }
            }

            // Null instead of an empty container lets callers and GetMultiFragment treat "nothing
            // to add" uniformly.
            return configuration.Items.Count > 0 ? configuration : null;
        }

        /// <summary>
        /// Collects all convertible attributes in a flat list, not per DataDefinition, and attaches
        /// the update scope only when at least one attribute exists.
        /// </summary>
        private UpdateFragments GetUpdateFragments(ObjectAttributesViewModel updateObjectAttributes)
        {
            if (updateObjectAttributes == null)
                return null;

            var updateFragments = new UpdateFragments();
            updateFragments.Attributes = new List<BaseAttribute>();
            foreach (var objectAttributeViewModel in updateObjectAttributes.Attributes)
            {
                var attribute = GetAttribute(objectAttributeViewModel);
                if (attribute != null)
                {
                    updateFragments.Attributes.Add(attribute);
                }
            }

            if (updateFragments.Attributes.Count == 0)
                return null;

            // The view model's UpdateRemoveConfiguration is dereferenced without a null check, so
            // it must be set whenever attributes are present.
            updateFragments.Configuration = GetUpdateRemoveConfiguration(updateObjectAttributes.UpdateRemoveConfiguration);

            return updateFragments;
        }

        /// <summary>
        /// Turns the remove view model into a RemoveFragments holding only a scope configuration; a
        /// null view model gives null.
        /// </summary>
        private RemoveFragments GetRemoveFragments(RemoveObjectsViewModel removeObjectAttributes)
        {
            if (removeObjectAttributes == null)
                return null;

            var removeFragments = new RemoveFragments();
            removeFragments.Configuration = GetUpdateRemoveConfiguration(removeObjectAttributes.UpdateRemoveConfiguration);

            if (removeFragments.Configuration == null)
                return null;

            return removeFragments;
        }

        /// <summary>
        /// Converts every attribute of the group; attributes that GetAttribute rejects are skipped
        /// silently.
        /// </summary>
        private SingleFragment GetSingleFragment(IList<ObjectAttributeViewModel> attributes)
        {
            var configuration = new SingleFragment();
            configuration.Attributes = new List<BaseAttribute>();
            foreach (var objectAttributeViewModel in attributes)
            {
                var attribute = GetAttribute(objectAttributeViewModel);
                if (attribute != null)
                {
                    configuration.Attributes.Add(attribute);
                }
            }
            return configuration;
        }

        /// <summary>
        /// Maps the scope option into the data object. AllFragments sets AllObjects.
        /// ByFilterExpression takes the filter from the where expression. Every other option, None
        /// included, takes ReferencedObjects.
        /// </summary>
        private UpdateRemoveConfiguration GetUpdateRemoveConfiguration(UpdateRemoveConfigurationViewModel updateRemoveConfiguration)
        {
            var removeConfiguration = new UpdateRemoveConfiguration();

            // The result is always a new instance, never null, whatever the option.
            if (updateRemoveConfiguration.UpdateOption == UpdateOption.AllFragments)
            {
                removeConfiguration.AllObjects = true;
            }
            else if (updateRemoveConfiguration.UpdateOption == UpdateOption.ByFilterExpression)
            {
                removeConfiguration.AllObjects = false;
                removeConfiguration.Filter = updateRemoveConfiguration.WhereExpression.ObjectExpression;
            }
            else
            {
                removeConfiguration.AllObjects = false;
                removeConfiguration.ReferencedObjects = updateRemoveConfiguration.ReferencedObjects;
            }

            return removeConfiguration;
        }

        /// <summary>
        /// Converts one attribute view model into its data form by the runtime type of its value.
        /// Relation values become a plain SingleAttribute just like single values. Null is returned
        /// for a null value, an operation of None, or an unrecognised value type.
        /// </summary>
        private BaseAttribute GetAttribute(ObjectAttributeViewModel objectAttributeViewModel)
        {
            if (objectAttributeViewModel.Value == null || objectAttributeViewModel.Operation == AttributeOperation.None)
                return null;

            // ObjectReference is read before the type check, so every value kind must expose it,
            // even kinds that end up rejected.
            var reference = objectAttributeViewModel.Value.ObjectReference;
            BaseAttribute attribute;
            if (objectAttributeViewModel.Value is SingleAttributeViewModel)
            {
                attribute = new SingleAttribute { ObjectReference = reference };
            }
            else if (objectAttributeViewModel.Value is PickupAttributeViewModel)
            {
                // The "as" cast yields a null reference when the value's reference is not a
                // PickupReference.
                attribute = new PickupAttribute { ObjectReference = reference as PickupReference };
            }
            else if (objectAttributeViewModel.Value is RelationAttributeViewModel)
            {
                attribute = new SingleAttribute { ObjectReference = reference };
            }
            else if (objectAttributeViewModel.Value is MultiRelationAttributeViewModel)
            {
                var multiRelationAttributeViewModel = objectAttributeViewModel.Value as MultiRelationAttributeViewModel;
                var multipleRelationAttribute = new MultipleRelationAttribute();
                multipleRelationAttribute.Add = multiRelationAttributeViewModel.Add;
                // Remove is built only when a remove setting exists and its option is not None;
                // the Add value is always taken over as is.
                if (multiRelationAttributeViewModel.Remove != null && multiRelationAttributeViewModel.Remove.UpdateOption != UpdateOption.None)
                {
                    multipleRelationAttribute.Remove = new UpdateRemoveConfiguration();
                    switch (multiRelationAttributeViewModel.Remove.UpdateOption)
                    {
                        case UpdateOption.None:
                            {
                                multipleRelationAttribute.Remove = null;
                                break;
                            }
                        case UpdateOption.AllFragments:
                            {
                                multipleRelationAttribute.Remove.AllObjects = true;
                                break;
                            }
                        case UpdateOption.ByFilterExpression:
                            {
                                multipleRelationAttribute.Remove.Filter = multiRelationAttributeViewModel.Remove.WhereExpression.ObjectExpression;
                                break;
                            }
                        case UpdateOption.ByObjectReferences:
                            {
                                multipleRelationAttribute.Remove.ReferencedObjects = multiRelationAttributeViewModel.Remove.ReferencedObjects;
                                break;
                            }
                    }
                }
                else
                {
                    multipleRelationAttribute.Remove = null;
                }

                attribute = multipleRelationAttribute;
            }
            else
            {
                return null;
            }

            // Name and Operation are copied last so that all attribute kinds built above get them
            // the same way.
            attribute.Name = objectAttributeViewModel.Name;
            attribute.Operation = objectAttributeViewModel.Operation;

            return attribute;
        }

        /// <summary>
        /// Creates the dialog for the requested mode, loading the current property value as the
        /// starting state. It returns null after showing a message when the model item lacks the
        /// identifier the mode needs. Any other mode throws NotSupportedException.
        /// </summary>
        private ConfigureObjectAttributesEditor CreateEditWindow(PropertyValue propertyValue, ModelItem modelItem, ObjectConfigurationArgumentsAttribute arguments, bool isReadOnly)
        {
            ObjectAttributesViewModel viewModel;
            if (arguments.Mode == ObjectAttributesMode.UpdateConfigurationItem ||
                arguments.Mode == ObjectAttributesMode.UpdateConfigurationItemAttributes)
            {
                // Configuration-item modes need the activity's SchemaType string; the cast assumes
                // that property holds a string.
                var schemaTypeProperty = modelItem.Properties["SchemaType"];
                string schemaType = null;
                if (schemaTypeProperty != null && schemaTypeProperty.Value != null)
                {
                    schemaType = (string)schemaTypeProperty.Value.GetCurrentValue();
                }

                // A null or empty schema type cannot describe an object, so the user is told and
                // no window is created.
                if (String.IsNullOrEmpty(schemaType))
                {
                    MessageBox.Show(Resources.ConfigurationItemNotSet);
                    return null;
                }

                // The descriptor uses Guid.Empty as its identifier and carries only the schema
                // type name.
                var objectDescriptor = new SchemaObjectDescriptor(Guid.Empty, SchemaObjectType.ConfigurationItem, schemaType);
                // The existing property value must be an ObjectConfiguration or null; any other
                // type makes this cast throw.
                viewModel = new ObjectAttributesViewModel(objectDescriptor, arguments.Mode, modelItem, (ObjectConfiguration)propertyValue.Value);
            }
            else if (arguments.Mode == ObjectAttributesMode.AddMultifragments)
            {
                // Both fragment modes identify their target by the activity's DataDefinition
                // property, not by SchemaType.
                var attributeDataDefinitionProperty = modelItem.Properties["DataDefinition"];
                string attributeDataDefinition = null;
                if (attributeDataDefinitionProperty != null && attributeDataDefinitionProperty.Value != null)
                {
                    attributeDataDefinition = (string)attributeDataDefinitionProperty.Value.GetCurrentValue();
                }

                if (String.IsNullOrEmpty(attributeDataDefinition))
                {
                    MessageBox.Show(Resources.ConfigurationItemNotSet);
                    return null;
                }

                var objectDescriptor = new SchemaObjectDescriptor(Guid.Empty, SchemaObjectType.ComputerFragment, attributeDataDefinition);
                // The existing value is expected to be AddFragments or null here.
                viewModel = new ObjectAttributesViewModel(objectDescriptor, arguments.Mode, modelItem, (AddFragments)propertyValue.Value);
            }
            else if (arguments.Mode == ObjectAttributesMode.UpdateMultiFragments)
            {
                var attributeDataDefinitionProperty = modelItem.Properties["DataDefinition"];
                string attributeDataDefinition = null;
                if (attributeDataDefinitionProperty != null && attributeDataDefinitionProperty.Value != null)
                {
                    attributeDataDefinition = (string)attributeDataDefinitionProperty.Value.GetCurrentValue();
                }

                if (String.IsNullOrEmpty(attributeDataDefinition))
                {
                    MessageBox.Show(Resources.ConfigurationItemNotSet);
                    return null;
                }

                var objectDescriptor = new SchemaObjectDescriptor(Guid.Empty, SchemaObjectType.ComputerFragment, attributeDataDefinition);
                viewModel = new ObjectAttributesViewModel(objectDescriptor, arguments.Mode, modelItem, (UpdateFragments)propertyValue.Value);
                // In update-fragment mode the "all fragments" choice is hidden from the scope
                // editor.
                viewModel.UpdateRemoveConfiguration.ShowAllFragmentsOption = false;
            }
            else
            {
                throw new NotSupportedException(String.Format("Mode {0} is unsupported for editing.", arguments.Mode));
            }

            // Read-only state is set on the view model before the view is built around it.
            viewModel.IsReadOnly = isReadOnly;
            var view = new ConfigureObjectAttributesEditor(viewModel);

            return view;
        }
    }
}
