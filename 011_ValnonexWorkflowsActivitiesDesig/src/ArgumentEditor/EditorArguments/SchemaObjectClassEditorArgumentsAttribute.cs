/*
 * Holds the schema descriptor for a schema object class editor and raises BaseCiChanged on every
 * assignment, even when the new value equals the old one.
 */
using Valnonex.Workflows.Activities.Common.Data;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments
{
    using System;

    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    public class SchemaObjectClassEditorArgumentsAttribute : EditorRequiredArgumentsAttribute
    {
        private SchemaObjectDescriptor _baseCi;
        public SchemaObjectDescriptor BaseCI
        {
            get { return _baseCi; }
            set
            {
                _baseCi = value;
                BaseCiChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Starting with an empty handler lets the setter raise the event without a null check,
        /// even before anyone subscribes.
        /// </summary>
        public event EventHandler BaseCiChanged = (sender, args) => { }; 

        public SchemaObjectClassEditorArgumentsAttribute()
        {
        }

        /// <summary>
        /// Copies only BaseCI and IsMandatory; the copy raises BaseCiChanged on the new instance,
        /// which has only the empty handler, and InactiveMessage and IsInactive keep their
        /// defaults.
        /// </summary>
        public SchemaObjectClassEditorArgumentsAttribute(SchemaObjectClassEditorArgumentsAttribute copiedObject)
        {
            BaseCI = copiedObject.BaseCI;
            IsMandatory = copiedObject.IsMandatory;
        }
    }
}
