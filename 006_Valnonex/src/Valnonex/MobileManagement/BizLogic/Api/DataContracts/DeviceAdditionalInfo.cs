/*
 * Turns one row of a device query into a flat object: Init pulls each named column through the
 * NULL-tolerant helpers it inherits from ItemInfo, so a NULL column becomes null, false or 0
 * instead of throwing.
 */
using System.Data.Common;

namespace Valnonex.MobileManagement.BizLogic.Api.DataContracts {
    public class DeviceAdditionalInfo : ItemInfo {
        public DeviceAdditionalInfo() {

        }

        /// <summary>
        /// The reader must already be positioned on a row, and every column named here must exist
        /// in the result, because the lookup by name fails for an absent column.
        /// </summary>
        public override void Init(DbDataReader reader) {
            DeviceID = GetIntValue(reader, "DeviceID");
            FriendlyName = GetStringValue(reader, "FriendlyName");
            IMEA = GetStringValue(reader, "IMEA");
            Description = GetStringValue(reader, "Description");
            OEMInfo = GetStringValue(reader, "OEMInfo");
            MDMManaged = GetBooleanValue(reader, "MDMManaged");
            FirstName = GetStringValue(reader, "FirstName");
            LastName = GetStringValue(reader, "LastName");
            CorpLiable = GetIntValue(reader, "CorpLiable");
            EmailAddress = GetStringValue(reader, "EmailAddress");
        }

        public int DeviceID { get; set; }
        public string FriendlyName { get; set; }
        public string IMEA { get; set; }
        public string Description { get; set; }
        public string OEMInfo { get; set; }
        public bool MDMManaged { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public int CorpLiable { get; set; }
        public string EmailAddress { get; set; }
    }
}
