/*
 * Carries editor settings for a property: two schema descriptors and four flags for static,
 * dynamic, variable and expression input, plus the mandatory and inactive settings from the base
 * attribute.
 */
using System;
using Valnonex.Workflows.Activities.Common.Data;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    public class AttributeEditorArgumentsAttribute : EditorRequiredArgumentsAttribute
    {
        public SchemaObjectDescriptor BaseCI { get; set; }

        public SchemaObjectDescriptor TargetAttributeType { get; set; }


        public bool AllowStatic { get; set; }

        public bool AllowDynamic { get; set; }

        public bool AllowVariable { get; set; }

        public bool AllowExpression { get; set; }


    }
}
