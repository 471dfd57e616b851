/*
 * Supplies parameter types from DataTypeManager's descriptors, each as its general type and
 * display name, with a blank entry (null type, empty name) at index 0. The list is built on the
 * first call, and the same instance is returned for every parameterName afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using Valnonex.Workflows.Activities.Common.Data;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Parameters
{
    public class DataTypesParametersProvider : IParameterTypesProvider
    {
        private IList<VariableTypeItem> _parameterTypes;

        public IList<VariableTypeItem> GetTypes(string parameterName)
        {
            if (_parameterTypes == null)
            {
                _parameterTypes = DataTypeManager.Instance.DataTypeDescriptors.Select(item => new VariableTypeItem(item.GeneralType, item.DisplayName)).ToList();
                _parameterTypes.Insert(0, new VariableTypeItem(null, string.Empty));
            }
            return _parameterTypes;
        }
    }
}
