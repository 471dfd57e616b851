/*
 * Holds the settings every editor attribute here shares: whether a value is mandatory, and whether
 * the editor is inactive, with a message for that state.
 */
using System;


namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments
{
    [AttributeUsage(AttributeTargets.Property, Inherited = true)]
    public class EditorRequiredArgumentsAttribute : Attribute
    {
        public bool IsMandatory { get; set; }

        public string InactiveMessage { get; set; }

        public bool IsInactive { get; set; }
    }
}
