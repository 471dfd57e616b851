// Stand-in for the application platform: a named workflow input argument of the service repository contracts (used by 001, 005, 006).
using System.Runtime.Serialization;
using Valnonex.Workflows.Contracts;

namespace Valnonex.ServiceRepository.Contracts
{
    [DataContract]
    public class WorkflowArgument : IWorkflowArgument
    {
        public WorkflowArgument()
        {
        }

        public WorkflowArgument(string name, object value)
        {
            Name = name;
            Value = value;
        }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public object Value { get; set; }
    }
}
