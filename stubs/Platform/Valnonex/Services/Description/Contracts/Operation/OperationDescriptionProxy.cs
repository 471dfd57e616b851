// Stand-in for the application platform.
using System;

namespace Valnonex.Services.Description.Contracts.Operation
{
    /// <summary>Transfer form of an operation's help description.</summary>
    public class OperationDescriptionProxy
    {
        public string RelativePath { get; set; }
        public string Return { get; set; }
        public string ReturnType { get; set; }
        public string ReturnDescription { get; set; }
        public OperationParameterDescriptionProxy[] Parameters { get; set; }
        public OperationTypeDescriptionProxy[] Types { get; set; }
    }
}
