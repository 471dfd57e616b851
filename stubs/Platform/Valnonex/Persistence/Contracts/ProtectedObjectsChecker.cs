// Stand-in for the application platform: protection read from the seeded schema: objects from SchemaProtectedData,
// types, classes and attributes from their meta information (Protected / Customizable = True).
using System;
using talnerex.SPS.DataLayer;
using talnerex.SPS.DataLayer.Schema;
using talnerex.SPS.DataLayer.Schema.Internal;

namespace Valnonex.Persistence.Contracts
{
    public class ProtectedObjectsChecker : IProtectedObjectsChecker
    {
        public bool IsProtected(Guid objectId) => SPSDataEngineSchemaReader.ProtectedDataItems.GetProtectionState(objectId) != DataProtectionState.None;

        public bool IsTypeProtected(Guid typeId) => TypeFlag(typeId, "Protected");

        public bool IsTypeCustomizable(Guid typeId) => TypeFlag(typeId, "Customizable");

        public bool IsTypeToClassProtected(Guid typeId, Guid classId) => IsTypeProtected(typeId) && IsClassProtected(classId);

        public bool IsClassProtected(Guid classId) => ClassFlag(classId, "Protected");

        public bool IsClassCustomizable(Guid classId) => ClassFlag(classId, "Customizable");

        public bool IsRelationProtected(Guid relationId)
        {
            foreach (ObjectClass c in SPSDataEngineSchemaReader.ObjectClasses)
                foreach (ObjectAttribute a in c.AttributeTable)
                    if (a.IsRelation && a.ID == relationId)
                        return IsTrue(a.MetaInfo, "Protected") || IsTrue(c.MetaInfo, "Protected");
            return false;
        }

        public bool IsAttributeProtected(Guid classId, string attributeName) =>
            attributeName != null && SPSDataEngineSchemaReader.ObjectClasses.TryGetValue(classId, out ObjectClass c)
            && c.AttributeTable.TryGetValue(attributeName, out ObjectAttribute a) && IsTrue(a.MetaInfo, "Protected");

        private static bool TypeFlag(Guid typeId, string key) =>
            SPSDataEngineSchemaReader.ObjectTypes.TryGetValue(typeId, out ObjectType t) && IsTrue(t.MetaInfo, key);

        private static bool ClassFlag(Guid classId, string key) =>
            SPSDataEngineSchemaReader.ObjectClasses.TryGetValue(classId, out ObjectClass c) && IsTrue(c.MetaInfo, key);

        private static bool IsTrue(SchemaMetaInfoCollection metaInfo, string key) =>
            metaInfo.TryGetValue(key, out string value) && string.Equals(value, "True", StringComparison.OrdinalIgnoreCase);
    }
}
