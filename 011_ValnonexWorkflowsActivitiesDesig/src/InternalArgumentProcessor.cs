/*
 * Rebuilds the InternalArguments entries that belong to one property of a workflow activity by
 * walking an object configuration and adding an InArgument for each variable or expression
 * reference found in it. Construction removes every existing key that starts with InitialPrefix
 * and caches the dictionary. The public Process taking the full configuration item must be called
 * next, because the fragment walk looks up data definitions there. The overloaded Process methods
 * recurse through fragments, attributes, add, update and remove sections, references, where
 * expressions and resource descriptors, appending a path segment and an underscore at each level.
 * Leaf references receive the finished path, with outer underscores trimmed, both as their
 * ArgumentKey and as their dictionary key.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Activities;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.PropertyEditing;
using System.Windows;
using Valnonex.Workflows.Activities;
using Valnonex.Workflows.Activities.Common;
using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Common.Data.ManageObjects;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Common;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.BrowseObject;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.WhereExpression;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.WhereExpression;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;
using Valnonex.Workflows.Activities.Design.Controls.PlaceHolderRichEditor;
using Valnonex.Workflows.Activities.Design.Properties;
using Valnonex.Contracts.Platform.Schema.DataContracts;

namespace Valnonex.Workflows.Activities.Design
{
    public class InternalArgumentProcessor
    {
        private readonly WorkflowModelManager _workflowModelManager = new WorkflowModelManager();

        private readonly PropertyValue _propertyValue;
        private readonly ModelItem _activityModelItem;
        private readonly string _initialPrefix;
    
        /// <summary>
        /// Workflow variables are loaded lazily by the resource-descriptor step and reused for
        /// every later descriptor handled by this processor.
        /// </summary>
        private readonly ObservableCollection<VariableItem> _variables = new ObservableCollection<VariableItem>();

        /// <summary>
        /// Set by InitProcess after the old keys are removed; every addition goes through this
        /// cached dictionary.
        /// </summary>
        private ModelItemDictionary _internalArgumetsDictionary;
        /// <summary>
        /// Null until the public Process(ObjectConfiguration, ...) assigns it; the fragment walk
        /// reads data definitions from it.
        /// </summary>
        private SchemaFullConfigurationItem _fullConfigurationItem;

        public InternalArgumentProcessor(PropertyValue propertyValue, ModelItem activityModelItem) : this(propertyValue, activityModelItem, null)
        {
            _propertyValue = propertyValue;
            _activityModelItem = activityModelItem;

            InitProcess();
        }

        public InternalArgumentProcessor(PropertyValue propertyValue, ModelItem activityModelItem, string initialPrefix)
        {
            _initialPrefix = initialPrefix;
            _propertyValue = propertyValue;
            _activityModelItem = activityModelItem;

            InitProcess();
        }

        /// <summary>
        /// When no prefix was passed, this defaults to the property name plus an underscore, e.g.
        /// Target_ for a property named Target. Both the clearing in InitProcess and every key path
        /// start from it.
        /// </summary>
        public string InitialPrefix
        {
            get
            {
                if (String.IsNullOrEmpty(_initialPrefix))
                {
                    return _propertyValue.ParentProperty.PropertyName + "_";
                }

                return _initialPrefix;
            }
        }

        public void Process(ObjectConfiguration objectConfiguration, SchemaFullConfigurationItem fullConfigurationItem)
        {
            _fullConfigurationItem = fullConfigurationItem;

            Process(InitialPrefix, objectConfiguration);
        }

        private void InitProcess()
        {
            ModelProperty internalArgumentsProperty = _activityModelItem.Properties["InternalArguments"];
            if (internalArgumentsProperty == null || internalArgumentsProperty.Dictionary == null)
            {
                throw new Exception("The edited activity does not have 'InternalArguments' property of the IDictionary<string, InArgument> type");
            }

            string prefix = InitialPrefix;

            // Every key starting with the prefix is removed before anything is added, so entries
            // from a previous configuration do not survive. The list is built first so the
            // dictionary is not modified while its keys are enumerated. With the prefix Target_, a
            // key Target_Person_Manager is removed but TargetPerson stays.
            var prefixKeys = internalArgumentsProperty
                .Dictionary
                .Keys
                .Select(item => item.ToString())
                .Where(item => item.StartsWith(prefix))
                .ToList();
            prefixKeys.ForEach(item => internalArgumentsProperty.Dictionary.Remove(item));

            _internalArgumetsDictionary = internalArgumentsProperty.Dictionary;
        }

        private void Process(string prefix, ObjectConfiguration objectConfiguration)
        {
            foreach (BaseFragment fragment in objectConfiguration.Fragments)
            {
                SingleFragment singleFragment = fragment as SingleFragment;
                MultiFragment multiFragment = fragment as MultiFragment;
                
                string newPrefix = prefix + fragment.DataDefinition + "_";
                // Precondition: every fragment's DataDefinition name must exist among the full
                // configuration item's data definitions, because First throws
                // InvalidOperationException otherwise. Fragments that are neither single nor multi
                // add nothing after this lookup.
                SchemaDataDefinition schemaDataDefinition = _fullConfigurationItem.DataDefinitions.First(item => item.Name == fragment.DataDefinition);
                if (singleFragment != null)
                {
                    Process(newPrefix, schemaDataDefinition, singleFragment);
                }
                else if (multiFragment != null)
                {
                    Process(newPrefix, schemaDataDefinition, multiFragment);
                }
            }
        }

        private void Process(string prefix, SchemaDataDefinition schemaDataDefinition, SingleFragment singleFragment)
        {
            Process(prefix, schemaDataDefinition,  singleFragment.Attributes);
        }

        private void Process(string prefix, SchemaDataDefinition schemaDataDefinition, IList<BaseAttribute> attributes)
        {
            // Each attribute appends its name to the path, so Target_Person_ with an attribute
            // named Manager gives Target_Person_Manager_.
            foreach (BaseAttribute baseAttribute in attributes)
            {
                string newPrefix = prefix + baseAttribute.Name + "_";
                
                SingleAttribute singleAttribute = baseAttribute as SingleAttribute;
                PickupAttribute pickupAttribute = baseAttribute as PickupAttribute;
                MultipleRelationAttribute multipleRelationAttribute = baseAttribute as MultipleRelationAttribute;
                
                // For a single attribute the argument type comes from the schema. A plain
                // attribute uses the GeneralType of its registered data type, and a relation
                // attribute uses Guid. The attribute is skipped when neither list has the name or
                // when DataTypeManager does not know the data type. Plain attributes are checked
                // first, so a name present in both lists takes the data type.
                if (singleAttribute != null)
                {
                    var schemaAttribute = schemaDataDefinition.Attributes.FirstOrDefault(item => item.Name == baseAttribute.Name);
                    var schemaRelationAttribute = schemaDataDefinition.RelationAttributes.FirstOrDefault(item => item.Name == baseAttribute.Name);
                    Type argumentType = null;
                    if (schemaAttribute != null)
                    {
                        var type = DataTypeManager.Instance.Find(schemaAttribute.Datatype);  
                        if(type != null)
                        {
                            argumentType = type.GeneralType;
                        }
                    }
                    else if(schemaRelationAttribute != null)
                    {
                        argumentType = typeof(Guid);
                    }
                    if (argumentType != null)
                    {
                        Process(newPrefix, argumentType, singleAttribute.ObjectReference);
                    }
                }
                else if (pickupAttribute != null)
                {
                    // Unlike the single-attribute branch, a pickup attribute must exist among the
                    // schema's plain Attributes, since First throws otherwise; its reference is
                    // cast to ObjectReference before dispatch.
                    var schemaAttribute = schemaDataDefinition.Attributes.First(item => item.Name == baseAttribute.Name);
                    var type = DataTypeManager.Instance.Find(schemaAttribute.Datatype);  
                    if(type != null)
                    {
                        Process(newPrefix, type.GeneralType, (ObjectReference)pickupAttribute.ObjectReference);
                    }
                }
                else if (multipleRelationAttribute != null)
                {
                    Process(newPrefix, multipleRelationAttribute);
                }
            }
        }

        /// <summary>
        /// Splits a multi fragment into Add_, Update_ and Remove_ branches. A null remove section
        /// is skipped here, while null add and update sections are skipped by their own overloads.
        /// </summary>
        private void Process(string prefix, SchemaDataDefinition schemaDataDefinition, MultiFragment multiFragment)
        {
            if (multiFragment == null)
            {
                return;
            }

            Process(prefix + "Add_", schemaDataDefinition, multiFragment.AddFragments);
            Process(prefix + "Update_", schemaDataDefinition, multiFragment.UpdateFragments);
            if (multiFragment.RemoveFragments != null)
            {
                Process(prefix + "Remove_", multiFragment.RemoveFragments.Configuration);
            }
        }

        public void Process(string prefix, SchemaDataDefinition schemaDataDefinition, AddFragments addFragments)
        {
            if (addFragments == null || addFragments.Items == null)
            {
                return;
            }

            for (int i = 0; i < addFragments.Items.Count; i++)
            {
                // Each added item gets its index in the path, so the second item under
                // Target_Person_Add_ is processed with Target_Person_Add_1_.
                string newPrefix = prefix + i + "_";
                Process(newPrefix, schemaDataDefinition, addFragments.Items[i]);
            }
        }

        public void Process(string prefix, SchemaDataDefinition schemaDataDefinition, UpdateFragments updateFragments)
        {
            if (updateFragments == null)
            {
                return;
            }

            // Updated attribute values go under Attributes_, while the filter and referenced
            // objects go under UpdateConfiguration_.
            Process(prefix + "Attributes_", schemaDataDefinition, updateFragments.Attributes);
            Process(prefix + "UpdateConfiguration_", updateFragments.Configuration);
        }

        private void Process(string prefix, UpdateRemoveConfiguration updateRemoveConfiguration)
        {
            if (updateRemoveConfiguration == null)
            {
                return;
            }

            // The filter gets the Filter_ segment. Referenced objects are numbered from 0 in
            // enumeration order, e.g. ReferencedObjects_0_ and ReferencedObjects_1_.
            Process(prefix + "Filter_", updateRemoveConfiguration.Filter);

            if (updateRemoveConfiguration.ReferencedObjects != null)
            {
                int index = 0;
                foreach (ObjectReference referencedObjectReference in updateRemoveConfiguration.ReferencedObjects)
                {
                    Process(prefix + "ReferencedObjects_" + index + "_", referencedObjectReference);
                    index++;
                }
            }
        }

        private void Process(string prefix, MultipleRelationAttribute multipleRelationAttribute)
        {
            if (multipleRelationAttribute == null)
            {
                return;
            }

            // Related objects to add are numbered from 0 in enumeration order. The Remove section
            // is passed on here without a null check.
            if (multipleRelationAttribute.Add != null && multipleRelationAttribute.Add.RelatedObjects != null)
            {
                int index = 0;
                foreach (ObjectReference relatedObject in multipleRelationAttribute.Add.RelatedObjects)
                {
                    Process(prefix + "Add_" + index + "_", relatedObject);
                    index++;
                }
            }

            Process(prefix + "Remove_", multipleRelationAttribute.Remove);
        }

        /// <summary>
        /// Chooses the argument type for references that carry no schema type. Variable and
        /// expression references get Guid, or IEnumerable&lt;Guid&gt; when IsMultiple is set, and
        /// any other reference kind gets Guid.
        /// </summary>
        public void Process(string prefix, ObjectReference objectReference)
        {
            var inputVariableObjectReference = objectReference as InputVariableObjectReference;
            
            if (inputVariableObjectReference != null)
            {
                Type forcedType = inputVariableObjectReference.IsMultiple ? typeof(IEnumerable<Guid>) : typeof(Guid);
                Process(prefix, forcedType, objectReference);
            }
            else
            {
                var expressionObjectReference = objectReference as ExpressionObjectReference;
                if (expressionObjectReference != null)
                {
                    Type forcedType = expressionObjectReference.IsMultiple ? typeof(IEnumerable<Guid>) : typeof(Guid);
                    Process(prefix, forcedType, objectReference);
                }
                else
                {
                    Process(prefix, typeof(Guid), objectReference);
                }
            }
        }

        /// <summary>
        /// A null reference adds nothing, and the first matching branch wins. Variable, expression
        /// and pickup references each become one InArgument built from their expression or name and
        /// the given type. A dynamic reference without a where expression, and any other reference
        /// kind, adds no entry.
        /// </summary>
        public void Process(string prefix, Type argumentType, ObjectReference objectReference)
        {
            if (objectReference == null)
            {
                return;
            }

            var inputVariableObjectReference = objectReference as InputVariableObjectReference;
            var expressionObjectReference = objectReference as ExpressionObjectReference;
            var inputVariablePickupReference = objectReference as InputVariablePickupReference;
            var dynamicObjectReference = objectReference as DynamicObjectReference;
            var resourceDescriptorObjectReference = objectReference as ResourceDescriptorObjectReference;
            var expressionPickupReference = objectReference as ExpressionPickupReference;
            
            if(inputVariableObjectReference != null)
            {
                InArgument forcedArgument = _workflowModelManager.GetInArgumentInstanceByVariable(inputVariableObjectReference.Expression, argumentType);
               
                // Trim removes the trailing separator and any leading one, so the prefix
                // Target_Person_Manager_ gives the key Target_Person_Manager. The key is written
                // back onto the reference as well as used in the dictionary.
                inputVariableObjectReference.ArgumentKey = prefix.Trim('_');
                _internalArgumetsDictionary.Add(inputVariableObjectReference.ArgumentKey, forcedArgument);
            }
            else if (expressionObjectReference != null)
            {
                InArgument forcedArgument = _workflowModelManager.GetInArgumentInstanceByVariable(expressionObjectReference.Expression, argumentType);
               
                expressionObjectReference.ArgumentKey = prefix.Trim('_');
                _internalArgumetsDictionary.Add(expressionObjectReference.ArgumentKey, forcedArgument);
            }
            else if (inputVariablePickupReference != null)
            {
                InArgument forcedArgument = _workflowModelManager.GetInArgumentInstanceByVariable(inputVariablePickupReference.Name, argumentType);

                inputVariablePickupReference.ArgumentKey = prefix.Trim('_');
                _internalArgumetsDictionary.Add(inputVariablePickupReference.ArgumentKey, forcedArgument);
            }
            else if (dynamicObjectReference != null && dynamicObjectReference.WhereExpression != null)
            {
                Process(prefix, dynamicObjectReference.WhereExpression);
            }
            else if (resourceDescriptorObjectReference != null)
            {
                Process(prefix, resourceDescriptorObjectReference);
            }
            else if (expressionPickupReference != null)
            {
                InArgument forcedArgument = _workflowModelManager.GetInArgumentInstanceByVariable(expressionPickupReference.Expression, argumentType);
               
                expressionPickupReference.ArgumentKey = prefix.Trim('_');
                _internalArgumetsDictionary.Add(expressionPickupReference.ArgumentKey, forcedArgument);
            }
        }

        private void Process(string prefix, ObjectExpression whereExpression)
        {
            if (whereExpression == null)
            {
                return;
            }

            // Where-expression keys keep the prefix untrimmed and append WhereExpression and the
            // parameter name with no separator. For example, the prefix Target_Person_Manager_ and
            // a parameter named Status give Target_Person_Manager_WhereExpressionStatus. This
            // prefix replaces any value the expression already had.
            whereExpression.ParametersPrefix = $"{prefix}WhereExpression";

            foreach (ObjectExpressionParameter parameter in whereExpression.Parameters)
            {
                // An existing key is kept, so a repeated parameter name produces only one entry.
                if (_internalArgumetsDictionary.ContainsKey($"{whereExpression.ParametersPrefix}{parameter.Name}"))
                {
                    continue;
                }

                InArgument newArgument = _workflowModelManager.GetInArgumentInstanceByVariable(parameter.VariableName, parameter.VariableType);

                _internalArgumetsDictionary.Add($"{whereExpression.ParametersPrefix}{parameter.Name}", newArgument);
            }
        }

        private void Process(string prefix, ResourceDescriptorObjectReference resourceDescriptorObjectReference)
        {
            if (resourceDescriptorObjectReference == null || resourceDescriptorObjectReference.ResourceDescriptor == null)
            {
                return;
            }

            // The descriptor's Prefix is set before its variable names are read, and the
            // dictionary keys below reuse the same untrimmed prefix.
            resourceDescriptorObjectReference.ResourceDescriptor.Prefix = prefix;
            // Variables are loaded once per processor, as In-direction variables of the activity;
            // if a load yields none, the next descriptor triggers another load.
            if (_variables.Count == 0)
            {
                ObjectAttributeBrowseObjectViewModel.LoadVariables(_activityModelItem, _variables, ArgumentDirection.In, null);
            }
            var plainTextVariables = PlaceHolderRichEditorViewModel.GetPlainTextVariables(resourceDescriptorObjectReference);
            if (plainTextVariables == null)
            {
                return;
            }

            // Only names that match a loaded variable become arguments. Each is keyed as the
            // prefix plus the variable name, e.g. Target_Person_Body_ plus Customer gives
            // Target_Person_Body_Customer, and its type is taken from the variable's reference
            // item.
            foreach (string variableName in plainTextVariables)
            {
                var variableDescriptor = _variables.FirstOrDefault(item => item.Name == variableName);
                if (variableDescriptor != null)
                {
                    InArgument newArgument = _workflowModelManager.GetInArgumentInstanceByVariable(variableDescriptor.Name, variableDescriptor.ReferenceItem.GetValueType());
                    _internalArgumetsDictionary.Add(string.Format("{0}{1}", prefix, variableDescriptor.Name), newArgument);
                }
            }
        }
    }
}
