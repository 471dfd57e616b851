/*
 * Supplies a fixed list of seven parameter types: a blank entry with a null type, then Bool,
 * DateTime, String, Integer, Guid and Object Reference in that order. The list is created on the
 * first call, cached, and returned as the same instance for every parameterName, which is never
 * read.
 */
using System;
using System.Collections.Generic;
using Valnonex.Workflows.Activities.Common.Data;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Parameters
{
    public class JournalParametersProvider : IParameterTypesProvider
    {
        private IList<VariableTypeItem> _parameterTypes;

        public IList<VariableTypeItem> GetTypes(string parameterName)
        {
            if (_parameterTypes == null)
            {
                _parameterTypes = new List<VariableTypeItem>();
                _parameterTypes.Add(new VariableTypeItem(null, string.Empty));
                _parameterTypes.Add(new VariableTypeItem(typeof(Boolean), "Bool"));
                _parameterTypes.Add(new VariableTypeItem(typeof(DateTime), "DateTime"));
                _parameterTypes.Add(new VariableTypeItem(typeof(String), "String"));
                _parameterTypes.Add(new VariableTypeItem(typeof(Int32), "Integer"));
                _parameterTypes.Add(new VariableTypeItem(typeof(Guid), "Guid"));
                _parameterTypes.Add(new VariableTypeItem(typeof(ObjectReference), "Object Reference"));
            }
            return _parameterTypes;
        }
    }
}
