/*
 * Adds name checks for a new variable on top of the base create-variable validation. ErrorMessage
 * is set by the first rule that fails: an empty name, a name that is not a single identifier, or a
 * name already used by a variable.
 */
using System.Activities;
using System.Activities.Presentation.Model;
using Valnonex.Workflows.Activities.Common.Managers;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Base;
using System.Text.RegularExpressions;
using System;
using Valnonex.Workflows.Activities.Design.Properties;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.BrowseObject
{
    public class CreateOutVariableViewModel : CreateVariableViewModel
    {

        public CreateOutVariableViewModel(ModelItem modelItem, string activityName, string propertyName) : base(modelItem, activityName, propertyName)
        {
        }

        protected override void OnValidate(ErrorMessageVisitor errorMessageVisitor)
        {
            base.OnValidate(errorMessageVisitor);
            try
            {

                // A whitespace-only name counts as empty.
                if (string.IsNullOrWhiteSpace(VariableName))
                {
                    ErrorMessage = Resources.VariableNameIsEmpty;
                    return;
                }

                Regex regex = new Regex(@"[a-zA-Z_][a-zA-Z0-9_]*");
                var newVariableName = VariableName.Trim();
                var matches = regex.Match(newVariableName);
                // Match returns the first identifier run, so the name is valid only when that run
                // is the whole trimmed text. For "1abc" the match is "abc", which differs, so the
                // name is rejected.
                if (!matches.Success || matches.Value != newVariableName)
                {
                    ErrorMessage = Resources.VariableNotValid;
                    return;
                }

                var variableManager = new WorkflowVariableManager(ModelItem);
                var variables = variableManager.GetVariables(ArgumentDirection.Out, null, false);
                // The lookup uses the trimmed name, so surrounding spaces can't slip past the
                // duplicate check.
                if (variables.ContainsKey(VariableName.Trim()))
                {
                    ErrorMessage = Resources.VariableAlreadyExists;
                    return;
                }
            }
            finally
            {
                // This runs in finally, so the visitor receives the view model after every early
                // return as well.
                errorMessageVisitor.Accept(this);
            }
        }


    }
}
