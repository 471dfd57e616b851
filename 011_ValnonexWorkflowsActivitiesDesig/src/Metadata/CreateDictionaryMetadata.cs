/*
 * Attaches the same designer metadata to a fixed set of two-argument generic dictionary
 * activities: this project's CreateDictionary and several activities found by name in
 * Microsoft.Activities.Extensions. Each type receives a feature that lets its generic type
 * arguments be changed. Each of its public properties typed as a workflow Argument also gets a
 * variable-picking dialog whose direction comes from the property's type. RegisterMetadata walks
 * the list and hands each type to AddDictionaryAttributes.
 */
using System;
using System.Activities;
using System.Activities.Presentation.Metadata;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Valnonex.Workflows.Activities.Common.Features;
using Valnonex.Workflows.Activities.Common.Managers;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;
using Valnonex.Workflows.Activities.Design.Controls.AddActivityGeneric;

namespace Valnonex.Workflows.Activities.Design.Metadata
{
    public class CreateDictionaryMetadata : ActivityMetadata<Activity>
    {
        /// <summary>
        /// Open generic type definitions (arity 2). Entries other than the first are resolved from
        /// assembly-qualified names when the class is first used.
        /// </summary>
        private static readonly List<Type> _dictionaryTypes = new List<Type>
        {
            typeof(CreateDictionary<,>),
            Type.GetType("Microsoft.Activities.Extensions.Statements.AddToDictionary`2, Microsoft.Activities.Extensions"),
            Type.GetType("Microsoft.Activities.Extensions.Statements.GetFromDictionary`2, Microsoft.Activities.Extensions"),
            Type.GetType("Microsoft.Activities.Extensions.Statements.KeyExistsInDictionary`2, Microsoft.Activities.Extensions"),
            Type.GetType("Microsoft.Activities.Extensions.Statements.ValueExistsInDictionary`2, Microsoft.Activities.Extensions"),
            Type.GetType("Microsoft.Activities.Extensions.Statements.RemoveFromDictionary`2, Microsoft.Activities.Extensions"),
            Type.GetType("Microsoft.Activities.Extensions.Statements.ClearDictionary`2, Microsoft.Activities.Extensions"),
        };
        public override void RegisterMetadata(AttributeTableBuilder builder)
        {
            // Every list entry is registered independently with the same builder.
            _dictionaryTypes.ForEach(x => AddDictionaryAttributes(x, builder));
        }

        /// <summary>
        /// Adds the generic-arguments feature to targetType and an editor to each of its argument
        /// properties.
        /// </summary>
        private static void AddDictionaryAttributes(Type targetType, AttributeTableBuilder builder)
        {
            builder.AddCustomAttributes(targetType, new FeatureAttribute(typeof(DynamicGenericTypeArgumentsFeature)));

            // Only public properties whose type derives from Argument, such as InArgument or
            // OutArgument, get an editor; plain CLR properties are skipped.
            foreach (var property in targetType.GetProperties().Where(x=>x.PropertyType.IsSubclassOf(typeof(Argument))))
            {
                // The direction given to the editor is computed from the property's declared type
                // by WorkflowVariableManager, so in and out arguments are handled differently.
                builder.AddCustomAttributes(targetType, property.Name, 
                    new EditorAttribute(typeof(VariablesEditor), typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                    new VariablesEditorArgumentsAttribute(true, WorkflowVariableManager.GetArgumentDirection(property.PropertyType))
                    );
            }
        }
    }
}
