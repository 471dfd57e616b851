using System;
using System.Activities;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    public class VariablesEditorArgumentsAttribute : EditorRequiredArgumentsAttribute
    {
      
        /// <summary>
        /// Filters variables by type, as passing false for doNotFilterVariablesByType does.
        /// </summary>
        public VariablesEditorArgumentsAttribute(bool allowVariables, ArgumentDirection? defaultArugment)
            : this(allowVariables, defaultArugment, false)
        {
        }

        /// <summary>
        /// This attribtue allow to browse variables like selecting attribute in workflow designer
        /// </summary>
        /// <param name="allowCreateNew">when true allow create argument of browse dialog userfriendly</param>
        /// <param name="argumentDirection">filter variables by direction</param>
        /// <param name="doNotFilterVariablesByType">filter variables by type of current ArgumentValue</param>
        public VariablesEditorArgumentsAttribute(bool allowCreateNew, ArgumentDirection? argumentDirection, bool doNotFilterVariablesByType)
        {
            AllowCreateNew = allowCreateNew;
            ArgumentDirection = argumentDirection;
            DoNotFilterVariablesByType = doNotFilterVariablesByType;
        }

        public bool AllowCreateNew { get; set; }

        /// <summary>
        /// Null leaves the direction unrestricted at construction.
        /// </summary>
        public ArgumentDirection? ArgumentDirection { get; set; }

        public bool DoNotFilterVariablesByType { get; set; }

        /// <summary>
        /// Optional text; null unless set on the attribute.
        /// </summary>
        public string Description { get; set; }
    }
}
