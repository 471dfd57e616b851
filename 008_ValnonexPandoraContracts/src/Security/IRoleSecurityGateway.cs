/*
 * Declares role security per type: loading a role's settings, optionally read-only, storing them,
 * resetting or removing them, listing type ids and type info, and copying the settings under a new
 * name.
 */
using System;
using talnerex.SPS.BizLayer.Common.Security;

namespace Valnonex.Pandora.Contracts.Security
{
    public interface IRoleSecurityGateway
    {
        RoleSecuritySettings LoadTypeSettings(System.Guid roleObjectId, bool readOnly = false);
        void StoreTypeSettings(RoleSecuritySettings settings);
        void ResetRoleSecurity(Guid roleId, bool isRemove);
        Guid[] GetAllTypesId();
        EntityInfo GetTypeInfo(Guid typeId);
        ObjectInfo CopySettings(Guid roleObjectId, string name);
    }
}
