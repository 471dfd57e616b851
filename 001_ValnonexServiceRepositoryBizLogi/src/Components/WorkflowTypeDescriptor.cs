/*
 * Describes a workflow as a type with a single property named arguments, whose type is the
 * argument descriptor built from the same argument list. That property serializes to a JSON
 * parameter entry whose source is an argument.
 */
using System.Collections.Generic;
using Valnonex.ServiceRepository.Contracts.DataContracts;
using Valnonex.Services.Description;
using Valnonex.Services.Description.Contracts;
using Newtonsoft.Json.Linq;

namespace Valnonex.ServiceRepository.BizLogic.Components
{
    internal class WorkflowTypeDescriptor : TypeDescriptor
    {
        private readonly IEnumerable<WorkflowArgumentDescriptor> _args;

        public WorkflowTypeDescriptor(IEnumerable<WorkflowArgumentDescriptor> args)
        {
            _args = args;
        }

        public override IEnumerable<IMemberDescriptor> GetProperties(IDescribeOptions options)
        {
            // A new list is built on each call; the options are not consulted here.
            return new List<IMemberDescriptor>
            {
                new WorkflowDescriptor
                {
                    Name = "arguments",
                    TypeDescriptor = new WorkflowArgumentTypeDescriptor(_args)
                }
            };
        }
    }

    /// <summary>
    /// Emits its described type with the source set to Argument, and sets no name or title on the
    /// JSON parameter entry.
    /// </summary>
    internal class WorkflowDescriptor : MemberDescriptor
    {
        public override JToken DescribeMember(IDescribeOptions options)
        {
            return JObject.FromObject(new ParameterInfo
            {
                Type = TypeDescriptor.DescribeType(options),
                Source = ApiParameterSource.Argument
            });
        }
    }
}
