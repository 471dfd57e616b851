/*
 * Configures a parameter editor window for a property: its title, whether adding, removing,
 * renaming and retyping are allowed, providers of names and parameter types, and two callbacks,
 * one before the window is created and one after a property update.
 */
using System;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Parameters;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    public class ParametersEditorArgumentsAttribute : EditorRequiredArgumentsAttribute
    {
        public ParametersEditorArgumentsAttribute()
        {
            // NamesProvider starts as an EmptyNamesProvider, so readers get an object unless a
            // caller sets it to null; ParameterTypesProvider has no default and stays null until
            // set.
            NamesProvider = new EmptyNamesProvider();
        }

        public string WindowTitle { get; set; }

        public BeforeCreateEditorWindowDelegate BeforeCreateEditorWindow { get; set; }

        public AfterPopertyUpdatedDelegate AfterPopertyUpdated { get; set; }

        public bool AllowAdd { get; set; }

        public bool AllowRemove { get; set; }

        public bool AllowEditName { get; set; }

        public bool AllowEditType { get; set; }

        public NamesProvider NamesProvider { get; set; }

        public IParameterTypesProvider ParameterTypesProvider { get; set; }

    }
}
