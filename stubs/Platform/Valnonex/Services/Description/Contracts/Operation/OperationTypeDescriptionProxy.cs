// Stand-in for the application platform.
using System;

namespace Valnonex.Services.Description.Contracts.Operation
{
    public class OperationTypeDescriptionProxy : OperationParameterDescriptionProxy
    {
        public bool IsEnum { get; set; }
        public OperationParameterDescriptionProxy[] Properties { get; set; }
    }
}
