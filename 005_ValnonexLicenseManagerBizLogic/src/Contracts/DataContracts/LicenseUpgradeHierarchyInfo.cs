/*
 * Carries one licence node of an upgrade hierarchy: its own Id, a nullable ParentId that links it
 * to the licence above, its ItemId and three usage-rights values held as strings.
 */
using System;
using System.Collections.Generic;

namespace Valnonex.Contracts.LicenseManagement.DataContracts
{
    /// <summary>
    /// A licence of an upgrade hierarchy.
    /// </summary>
    public class LicenseUpgradeHierarchyInfo
    {
        public Guid AssigmentId { get; set; }
        public Guid Id { get; set; }
        public Guid? ParentId { get; set; }
        public string PurchasedUsageRights { get; set; }
        public string AvailableUsageRights { get; set; }
        public string UnderlayUsageRights { get; set; }
        public Guid ItemId { get; set; }
    }
}
