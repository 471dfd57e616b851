/*
 * Carries one mobile device's data as plain settable properties with no logic; members are grouped
 * under regions labelled for import and for command data, and nothing here checks or links their
 * values to each other.
 */
using System;

namespace Valnonex.MobileManagement.BizLogic.Api.DataContracts
{
    public class MobileDevice
    {
        public int Id { get; set; }
        public string AssetNumber { get; set; }
        public string Name { get; set; }
        public bool IsComprised { get; set; }
        public string PhoneNumber { get; set; }
        public string SerialNumber { get; set; }
        public string CategoryName { get; set; }
        public string LocationName { get; set; }
        public string LocationGroupName { get; set; }
        public string LocationFullPath { get; set; }
        public int LocationGroupId { get; set; }
        /// <summary>
        /// Nullable, so a device may carry no last ping date, and readers must handle null.
        /// </summary>
        public DateTime? LastPingDate { get; set; }
        public string OperatingSystemVersion { get; set; }
        public string OwnershipAbbr { get; set; }
        public bool PasscodePresent { get; set; }
        public string PlatformName { get; set; }
        public string OwnerUserName { get; set; }
        public string ModelName { get; set; }

        #region airwatch datas for import

        public string Description { get; set; }
        public string IMEA { get; set; }
        public bool IsEnrolled { get; set; }
        public string OEMInfo { get; set; }
        public string OwnerEmailAddress { get; set; }
        public string OwnerFirstName { get; set; }
        public string OwnerLastName { get; set; }

        #endregion
        
        #region Command Data

        public string ActivationCode { get; set; }
        /// <summary>
        /// Type is kept as separate number and text properties; nothing here keeps DeviceTypeValue
        /// and DeviceTypeText consistent, so set both together.
        /// </summary>
        public int DeviceTypeValue { get; set; }
        public string DeviceTypeText { get; set; }
        public string SimCardId { get; set; }

        #endregion
    }
}
