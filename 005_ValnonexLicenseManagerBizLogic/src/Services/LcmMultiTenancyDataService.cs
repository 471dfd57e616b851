/*
 * Switches organisational units on or off as tenants and checks units before they become tenants.
 * Enable and Disable first run OperationValidation, which looks for any of the given ids that are
 * already in the target IsTenant state and throws a localised PandoraException if it finds one.
 * Only after that is the whole array handed to an ILcmMultiTenancy resolved from the container.
 * ValidateOUs2BeCompanyCode returns a localised message for the first failing tenant id, or an
 * empty string when all pass. Message texts are looked up by resource id against this class's
 * type.
 */
namespace Valnonex.LicenseManager.BizLogic.Services
{
    #region Using Directives

    using Valnonex.Common;
    using Valnonex.Contracts.LicenseManagement.DataContracts;
    using Valnonex.Contracts.LicenseManagement.ServiceContracts;
    using Valnonex.Hosting.Contracts;
    using Valnonex.Resources;
    using System;
    using talnerex.LicenseManager.BizLogic.Common.ServiceContracts;
    using talnerex.LicenseManager.BizLogic.Components;
    using talnerex.SPS.DataLayer;
    using talnerex.SPS.DataLayer.DataReader;

    #endregion Using Directives


    public class LcmMultiTenancyDataService : ILcmMultiTenancyDataService
    {
        #region Implementation of ILcmMultiTenancyService

        public void Disable(Guid[] tenants)
        {
            // Validation runs before the component is resolved, so a rejected call never reaches
            // ILcmMultiTenancy.
            OperationValidation(tenants, LicenseManagementTenancyAction.Disable);
            ILcmMultiTenancy lcmMultiTenancy = ContainerFactory.Resolver.Get<ILcmMultiTenancy>();
            lcmMultiTenancy.Disable(tenants);
        }

        public void Enable(Guid[] tenants)
        {
            OperationValidation(tenants, LicenseManagementTenancyAction.Enable);
            ILcmMultiTenancy lcmMultiTenancy = ContainerFactory.Resolver.Get<ILcmMultiTenancy>();
            lcmMultiTenancy.Enable(tenants);
        }

        public string ValidateOUs2BeCompanyCode(Guid[] tenantIds)
        {
            // Checking stops at the first id that fails; an empty array returns an empty string.
            foreach (var tenantId in tenantIds)
            {
                //Check directly related OU is set or not
                var ouIdObject = ObjectReader.GetValue("SPSOrgUnitType", tenantId, "RelatedSPSCommonClassBase.OU");
                // A DBNull value means the unit has no directly related OU, which is reported as
                // ValidationError1.
                if(ouIdObject == DBNull.Value)
                {
                    return GetLocalizationString("ValidationError1");
                }

                // Check OUs hierarchy
                var query = string.Format(@"ID as ObjectId", tenantId);
                // Matches units with IsTenant = 1 that are linked to this id through the recursive
                // OUFor chain or the recursive OU chain; any such row means a tenant already
                // exists in that hierarchy, which is reported as ValidationError2.
                var condition = string.Format("((OUFor.T(SPSOrgUnitClassBase).Recursive(OUFor).[Expression-ObjectID] = '{0}')\r\n" +
                                              "                                               OR ( T(SPSCommonClassbase).OU.T(SPSCommonClassbase).Recursive(OU).T(SPSOrgUnitClassbase).[Expression-ObjectID] = '{0}' ))  \r\n" +
                                              "                                                AND IsTenant = 1", tenantId);
                var ouInfoTable = FragmentRequestBase.SimpleLoad(SPSDataEngineSchemaReader.ClassGetIDFromName("SPSOrgUnitClassBase"), query, condition);
                if (ouInfoTable.Rows.Count > 0)
                {
                    return GetLocalizationString("ValidationError2");
                }
            }
            return string.Empty;
        }

        private void OperationValidation(Guid[] tenantIds, LicenseManagementTenancyAction action)
        {
            // Maps Enable to 1 and Disable to 0, the IsTenant value that would make the action
            // redundant; for example, Enable with an id whose IsTenant is already 1 returns a row
            // and throws.
            int enable = action == LicenseManagementTenancyAction.Enable ? 1 : 0;
            var query = string.Format(@"IsTenant", DataLayerHelper.BuildInCondition("[Expression-ObjectID]", tenantIds));
            var condition = string.Format(@" {0}  AND IsTenant = {1}", DataLayerHelper.BuildInCondition("[Expression-ObjectID]", tenantIds), enable);
            var ouInfoTable = FragmentRequestBase.SimpleLoad(SPSDataEngineSchemaReader.ClassGetIDFromName("SPSOrgUnitClassBase"), query, condition);

            //try to Enable current Tenant but current tenant has enabled, return error
            if(ouInfoTable.Rows.Count > 0)
            {
                // The resource id is built from the action name, which gives "InvalidEnable" or
                // "InvalidDisable" for the two callers.
                throw new PandoraException(GetLocalizationString("Invalid" + action.ToString()));
            }
        }

        private string GetLocalizationString(string id)
        {
            return GRM.GetString(typeof(LcmMultiTenancyDataService), id);
        }

        #endregion Implementation of ILcmMultiTenancyService
    }
}
