// Stand-in for the application platform (scheduler): base of the serializable activation parameters; the serialized
// values are handed to IniProperty one by one.
using System;
using System.Runtime.Serialization;

namespace Valnonex.HostScheduler.Contracts.Data
{
    [Serializable]
    public abstract class DTO : ISerializable
    {
        protected DTO()
        {
        }

        protected DTO(SerializationInfo info, StreamingContext context)
        {
            foreach (SerializationEntry entry in info)
                IniProperty(entry.Name, entry.Value);
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
        }

        protected virtual void IniProperty(string name, object val)
        {
        }
    }
}
