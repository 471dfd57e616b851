using System;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using Valnonex.Workflows.Activities.Common.Managers;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Parameters
{
    /// <summary>
    /// What a parameter row needs from the list that owns it: the activity, its variables, the
    /// offered names and types, and a way to create a new variable.
    /// </summary>
    public interface IParameterOwnerViewModel
    {
        bool IsEmpty { get; }

        void Clear();

        IList<string> ParameterNames { get; }

        ModelItem ActivityModelItem { get; }

        Func<string> GetNewVariable { get; }

        WorkflowVariableManager VariableManager { get; }

        WorkflowModelManager WorkflowModelManager { get; }

        IParameterTypesProvider ParameterTypesProvider { get; }

        IDictionary<string, ReferenceItem> GetVariables(Type variableValueType);
    }
}
