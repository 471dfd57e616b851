/*
 * Returns permissions for the ticket types in a comma-separated list that the configured allow
 * list admits.
 */
using Valnonex.Pandora.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using talnerex.SPS.DataLayer;
using talnerex.SPS.Utility.GlobalConfiguration;
using Valnonex.Contracts.Common.Security;

namespace Valnonex.Pandora.BizLogic
{
    public class UserInfoService : IUserInfoService
    {
        private readonly ISecurityManager securityManager;

        public UserInfoService(ISecurityManager securityManager)
        {
            this.securityManager = securityManager;
        }

        public List<EntityOperationPermissions> GetMSTeamsAllowedTicketTypePermissions(string types)
        {
            // The configured value is placed into a DataTable filter as the IN list, and the
            // matching rows supply the allowed entity type names.
            var allowedTypes = PickupBroker.Instance.GetPickupDataTable("ESMTeamsAllowedTicketTypes")
                .Select($"[Value] IN ({GlobalConfigurationProvider.Instance.GlobalConfiguration.MSTeamsAllowedTicketTypes})")
                .Select(row => row["EntityTypeName"]).ToList();
            // Names are compared exactly and are not trimmed, so " B" from "A, B" never matches.
            return types.Split(',').Where(t => allowedTypes.Contains(t)).Select(type => securityManager.GetPermissions(type)).ToList();
        }
    }
}
