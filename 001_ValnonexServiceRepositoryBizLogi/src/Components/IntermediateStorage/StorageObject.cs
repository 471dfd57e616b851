/*
 * Wraps one stored object together with its type id and owning user. ObjectFullTypeName gives the
 * object's assembly-qualified type name, or an empty string when Object is null, so it can be
 * stored alongside the serialized data.
 */
using System;
using Valnonex.Persistence.Contracts;

namespace Valnonex.ServiceRepository.BizLogic.Components.IntermediateStorage
{
    public class StorageObject : Entity
    {
        public StorageObject(object obj)
        {
            Object = obj;
        }

        public Guid TypeId { get; set; }

        public object Object { get; set; }

        public Guid UserId { get; set; }
        public string ObjectFullTypeName => Object != null ? Object.GetType().AssemblyQualifiedName : string.Empty;

        public override string ToString()
        {
            return $"TypeId:{TypeId}\r\nObject:{Object}\r\n";
        }
    }
}
