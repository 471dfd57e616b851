/*
 * Holds the schema descriptor for a where-expression editor and raises BaseCiChanged on every
 * assignment, whether it is set directly or through either constructor that takes a value.
 */
using Valnonex.Workflows.Activities.Common.Data;
using System;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    public class WhereExpressionEditorArgumentsAttribute : EditorRequiredArgumentsAttribute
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
        /// The empty default handler lets the setter raise the event with no null check.
        /// </summary>
        public event EventHandler BaseCiChanged = (sender, args) => { }; 

        public WhereExpressionEditorArgumentsAttribute()
        {
        }

        /// <summary>
        /// Assigning through the property raises BaseCiChanged during construction, when only the
        /// empty default handler is attached.
        /// </summary>
        public WhereExpressionEditorArgumentsAttribute(SchemaObjectDescriptor baseCI)
        {
            BaseCI = baseCI;
        }

        /// <summary>
        /// Copies only BaseCI and IsMandatory; InactiveMessage and IsInactive keep their defaults.
        /// </summary>
        public WhereExpressionEditorArgumentsAttribute(WhereExpressionEditorArgumentsAttribute copiedObject)
        {
            BaseCI = copiedObject.BaseCI; 
            IsMandatory = copiedObject.IsMandatory;
        }
    }
}
