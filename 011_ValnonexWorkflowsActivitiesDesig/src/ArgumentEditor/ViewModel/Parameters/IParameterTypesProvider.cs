using System.Collections.Generic;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Parameters
{
    /// <summary>
    /// Gives the types a parameter may take, possibly depending on the parameter's name.
    /// </summary>
    public interface IParameterTypesProvider
    {
        IList<VariableTypeItem> GetTypes(string parameterName);
    }
}
