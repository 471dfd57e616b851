// Stand-in for the application platform: names one object (ID and type).
using System;

namespace talnerex.SPS.Contracts.ServiceManager.DataContracts
{
    public class ObjectDescriptor
    {
        public ObjectDescriptor(Guid objectId, Guid typeId)
        {
            ObjectID = objectId;
            TypeID = typeId;
        }

        public Guid ObjectID { get; }
        public Guid TypeID { get; }
    }
}
