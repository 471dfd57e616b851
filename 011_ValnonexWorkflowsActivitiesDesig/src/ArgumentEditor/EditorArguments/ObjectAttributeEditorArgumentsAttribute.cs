/*
 * Carries editor settings tied to one schema descriptor, which the only constructor requires and
 * stores in BaseCI; the setter can still replace it, and the inherited settings keep their
 * defaults.
 */
using Valnonex.Workflows.Activities.Common.Data;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments
{
    using System;

    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    public class ObjectAttributeEditorArgumentsAttribute : EditorRequiredArgumentsAttribute
    {
        public SchemaObjectDescriptor BaseCI { get; set; }

        public ObjectAttributeEditorArgumentsAttribute(SchemaObjectDescriptor baseCI)
        {
            BaseCI = baseCI;
        }
    }
}
