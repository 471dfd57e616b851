/*
 * Describes a workflow's arguments as a type whose properties are those arguments. Each argument's
 * type name is resolved at runtime, and an argument whose type cannot be resolved is left out.
 * Array arguments are described through their element type. Each remaining argument becomes a
 * member descriptor that serializes its title and described type to JSON.
 */
using System;
using System.Collections.Generic;
using Valnonex.ServiceRepository.Contracts.DataContracts;
using Valnonex.Services.Description;
using Valnonex.Services.Description.Contracts;
using Newtonsoft.Json.Linq;

namespace Valnonex.ServiceRepository.BizLogic.Components
{
    internal class WorkflowArgumentTypeDescriptor : TypeDescriptor
    {
        private readonly IEnumerable<WorkflowArgumentDescriptor> _args;

        public WorkflowArgumentTypeDescriptor(IEnumerable<WorkflowArgumentDescriptor> args)
        {
            _args = args;
            // A fixed type name for this descriptor, whatever the arguments are.
            Type = "WorkflowArguments";
        }

        public override IEnumerable<IMemberDescriptor> GetProperties(IDescribeOptions options)
        {
            var result = new List<IMemberDescriptor>();
            foreach (var arg in _args)
            {
                // Type.GetType resolves only assembly-qualified names or types in the calling
                // assembly and mscorlib; anything else gives null and the argument is skipped.
                var clrType = System.Type.GetType(arg.TypeName);
                if (clrType == null) continue;
                // Array arguments are wrapped so that the element type is described;
                // System.String[] becomes an array of System.String.
                if (clrType.IsArray)
                {
                    var arrayTypeDescriptor =
                        new ArrayTypeDescriptor(new NetTypeDescriptor(clrType.GetElementType()));
                    // The constructor first sets TypeDescriptor through Create, then this
                    // initializer replaces it with the descriptor built here, because initializers
                    // run after the constructor.
                    result.Add(new WorkflowArgumentMemberDescriptor(arg)
                    {
                        Name = arg.Name,
                        TypeDescriptor = arrayTypeDescriptor
                    });
                }
                else
                {
                    var nativeDescriptor = new NetTypeDescriptor(clrType);
                    result.Add(new WorkflowArgumentMemberDescriptor(arg)
                    {
                        Name = arg.Name,
                        TypeDescriptor = nativeDescriptor
                    });
                }
            }
            return result;
        }

        internal class WorkflowArgumentMemberDescriptor : MemberDescriptor
        {
            /// <summary>
            /// Title comes from the argument name; the descriptor from Create is only a default
            /// that callers may overwrite.
            /// </summary>
            public WorkflowArgumentMemberDescriptor(WorkflowArgumentDescriptor descriptor)
            {
                Title = descriptor.Name;
                var type = System.Type.GetType(descriptor.TypeName);
                TypeDescriptor = Create(type);
            }

            /// <summary>
            /// Serializes the title and the described type into a JSON object through MemberInfo.
            /// </summary>
            public override JToken DescribeMember(IDescribeOptions options)
            {
                return JObject.FromObject(new MemberInfo
                {
                    Title = Title,
                    Type = TypeDescriptor.DescribeType(options)
                });
            }
        }
    }
}
