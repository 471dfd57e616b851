// Stand-in for the application platform: tells which objects and schema items ship with the product and may not be changed.
using System;

namespace Valnonex.Persistence.Contracts
{
    public interface IProtectedObjectsChecker
    {
        bool IsProtected(Guid objectId);

        bool IsTypeProtected(Guid typeId);

        /// <summary>True for a protected type that customers may still extend.</summary>
        bool IsTypeCustomizable(Guid typeId);

        /// <summary>True when the class is a protected part of the protected type.</summary>
        bool IsTypeToClassProtected(Guid typeId, Guid classId);

        bool IsClassProtected(Guid classId);

        bool IsClassCustomizable(Guid classId);

        bool IsRelationProtected(Guid relationId);

        bool IsAttributeProtected(Guid classId, string attributeName);
    }
}
