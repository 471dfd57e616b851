/*
 * Exposes role security operations by delegating to the static role security gateway and schema
 * reader of the SPS layer, plus an injected security manager for resets. Type settings are loaded
 * and stored at Type scope. Storing first loads the role's existing object with its rule fragments
 * and attaches it to the settings. Type lookups read the schema reader's configuration items, and
 * copying a role maps the object the gateway returns onto an ObjectInfo.
 */
using System;
using talnerex.SPS.DataLayer.Schema.Internal;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.Security;

namespace Valnonex.Pandora.BizLogic.Security
{
    public class RoleSecurityGatewayService : IRoleSecurityGateway
    {
        private readonly ISecurityManager _securityManager;

        public RoleSecurityGatewayService(ISecurityManager securityManager)
        {
            _securityManager = securityManager;
        }

        /// <summary>
        /// Class name whose presence in an entity type's related classes marks that type as
        /// SpsCommonClassBased.
        /// </summary>
        private const string CommonClassName = "SpsCommonClassBase";
        /// <inheritdoc />
        public talnerex.SPS.BizLayer.Common.Security.RoleSecuritySettings LoadTypeSettings(Guid roleObjectId, bool readOnly)
        {
            return talnerex.SPS.BizLayer.Database.RoleSecurityGateway.LoadSettings(roleObjectId, talnerex.SPS.BizLayer.Database.RoleSecurityScope.Type, false);
        }

        /// <summary>
        /// Speichert die Einstellungen eines Role-Typs.
        /// </summary>
        /// <param name="settings">Dialog Einstellungen.</param>
        public void StoreTypeSettings(talnerex.SPS.BizLayer.Common.Security.RoleSecuritySettings settings)
        {
            // A null settings object and an empty ObjectID both end in the ArgumentException
            // below, before anything is loaded or stored.
            if (settings != null && settings.ObjectID != Guid.Empty)
            {
                // Exceptions direkt geworfen
                settings.OriginalObject = GetRoleOriginalObject(settings.ObjectID);
                // Runs only after OriginalObject has been set from a fresh load, so the gateway
                // receives the stored role object together with the new settings.
                talnerex.SPS.BizLayer.Database.RoleSecurityGateway.StoreSettings(settings, talnerex.SPS.BizLayer.Database.RoleSecurityScope.Type);
            }
            else
            {
                throw new ArgumentException("RoleSetting is not valid");
            }
        }

        public void ResetRoleSecurity(Guid roleId, bool isRemove)
        {
            _securityManager.ResetRoleSecurity(roleId, isRemove);
        }

        public Guid[] GetAllTypesId()
        {
           return talnerex.SPS.DataLayer.SPSDataEngineSchemaReader.AllTypeIds();
        }

        public Contracts.Security.EntityInfo GetTypeInfo(Guid typeId)
        {
            // A missing configuration collection or an unknown type id returns null instead of
            // reaching the indexer.
            if(talnerex.SPS.DataLayer.SPSDataEngineSchemaReader.ConfigurationItems == null || !talnerex.SPS.DataLayer.SPSDataEngineSchemaReader.ConfigurationItems.Contains(typeId))
                return null;
           var item = talnerex.SPS.DataLayer.SPSDataEngineSchemaReader.ConfigurationItems[typeId];
            // A null entry also yields null. Otherwise the title and description come from the
            // current culture's display values.
            if(item != null)
                return new Contracts.Security.EntityInfo()
                {
                    Name = item.Name,
                    Title = item.CurrentCultureDisplayName,
                    Description = item.CurrentCultureDescription,
                    SpsCommonClassBased = item.RelatedClasses.Contains(CommonClassName)
                    
                };

            return null;
        }

        /// <summary>
        /// Kopiert die Einstellungen einer Rolle in eine neue und
        /// liefert die Ids der neuen Rolle zurück.
        /// </summary>
        /// <param name="roleObjectId">Objekt-Id der zu kopierenden Rolle.</param>
        /// <param name="name">Name der neuen Rolle.</param>
        /// <returns>ObjectInfo mit den Ergebnissen.</returns>
        public Contracts.ObjectInfo CopySettings(Guid roleObjectId, string name)
        {
            // Id and DisplayName come from the SPSSecurityClassRole fragment of the copied object,
            // while ObjectId is the object's own ID. The casts throw if those values have other
            // types.
            var spsObject = talnerex.SPS.BizLayer.Database.RoleSecurityGateway.CopySettings(roleObjectId, name);
            return new Contracts.ObjectInfo()
            {
                Id = (Guid)spsObject["SPSSecurityClassRole"]["ID"],
                DisplayName = (string)spsObject["SPSSecurityClassRole"]["Name"],
                EntityClassName = "SPSSecurityClassRole",
                ObjectId = spsObject.ID
            };
        }

        private talnerex.SPS.DataLayer.SPSObject GetRoleOriginalObject(Guid roleObjectId)
        {
            // Specified selection loads only the fragments added to FragmentRequestList, so every
            // fragment read later must be listed here.
            var request = new talnerex.SPS.DataLayer.ObjectRequest("SPSSecurityTypeRole", roleObjectId,
                talnerex.SPS.DataLayer.FragmentSelectOption.Specified);
            request.FragmentRequestList.Add("SPSSecurityClassRole");
            request.FragmentRequestList.Add("PLSCTypeRule");
            // The dimension fragments are requested only when the role type's related classes
            // include them, looked up through the request's TypeID.
            if (talnerex.SPS.DataLayer.SPSDataEngineSchemaReader.ObjectTypes[request.TypeID].RelatedClasses
                .Contains("PLSCRuleDimensionOU"))
            {
                request.FragmentRequestList.Add("PLSCRuleDimensionOU");
            }

            if (talnerex.SPS.DataLayer.SPSDataEngineSchemaReader.ObjectTypes[request.TypeID].RelatedClasses
                .Contains("PLSCRuleDimensionLocation"))
            {
                request.FragmentRequestList.Add("PLSCRuleDimensionLocation");
            }

            // Load must run before SpsObject is read.
            request.Load();
            return request.SpsObject;

        }

    }
}
