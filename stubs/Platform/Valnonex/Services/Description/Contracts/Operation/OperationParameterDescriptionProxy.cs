// Stand-in for the application platform.
using System;

namespace Valnonex.Services.Description.Contracts.Operation
{
    public class OperationParameterDescriptionProxy
    {
        public string Name { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Type { get; set; }
        public string Value { get; set; }
    }
}
