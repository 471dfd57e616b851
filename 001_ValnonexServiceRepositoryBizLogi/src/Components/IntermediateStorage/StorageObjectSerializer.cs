/*
 * Converts stored objects to and from bytes with DataContractSerializer. It uses the object's
 * runtime type on write and a type resolved from an assembly-qualified name on read. One lazily
 * created instance is handed out through GetSerializedForStorageObject.
 */
using System;
using System.IO;
using System.Runtime.Serialization;

namespace Valnonex.ServiceRepository.BizLogic.Components.IntermediateStorage
{
    public class StorageObjectSerializer : IStorageObjectSerializer
    {
        private static readonly Valnonex.Common.ILog _log = LoggerManager.GetLog();

        private static StorageObjectSerializer _instance;

        public byte[] Serialize(object component)
        {
            if (component == null)
            {
                throw new ArgumentNullException("component");
            }

            byte[] result = null;
            // The serializer is built for the runtime type, so the bytes can be read back only as
            // that same type; this is why callers keep the type name next to the data.
            var serializer = new DataContractSerializer(component.GetType());
            using (var writeStream = new MemoryStream())
            {
                serializer.WriteObject(writeStream, component);
                result = new byte[writeStream.Length];
                writeStream.Position = 0;
                writeStream.Read(result, 0, (int) writeStream.Length);
            }
            return result;
        }

        public object Deserialize(byte[] data, string componentFullTypeName)
        {
            // Null data and empty data both raise ArgumentNullException.
            if (data == null || data.Length == 0) throw new ArgumentNullException("data");
            if (string.IsNullOrEmpty(componentFullTypeName)) throw new ArgumentNullException("componentFullTypeName");
            
            object result;
            // Type.GetType returns null when the named type or its assembly cannot be loaded. That
            // case becomes a ComponentException with a localized TypeNotLoaded detail.
            var type = Type.GetType(componentFullTypeName);
            if (type == null)
            {
                var exc = new ComponentException();
                exc.ComponentName = componentFullTypeName;
                exc.Details = LocalizationHelper.GetResourceString(typeof(StorageObjectSerializer), "TypeNotLoaded");
                throw exc;
            }

            using (var readStream = new MemoryStream(data))
            {
                var deserializer = new DataContractSerializer(type);
                result = deserializer.ReadObject(readStream);
            }

            return result;
        }

        public static IStorageObjectSerializer GetSerializedForStorageObject()
        {
            return _instance ?? (_instance = new StorageObjectSerializer());
        }
    }
}
