/*
 * Maps one row of a device-profile query onto this object through the ItemInfo helpers; several
 * properties read columns with different names, such as Id from DeviceProfileId and Platform from
 * PlatformName.
 */
using System.Data.Common;

namespace Valnonex.MobileManagement.BizLogic.Api.DataContracts {
    public class DeviceProfileAdditionalInfo : ItemInfo {
        public DeviceProfileAdditionalInfo() {

        }

        public override void Init(DbDataReader reader) {
            Id = GetIntValue(reader, "DeviceProfileId");
            DeviceId = GetIntValue(reader, "DeviceID");
            AssignmentType = GetStringValue(reader, "AssignmentTypeName");
            // ManagedBy reads the same AssignmentTypeName column as AssignmentType, so after Init
            // both hold the same text.
            ManagedBy = GetStringValue(reader, "AssignmentTypeName");
            IsPublished = GetBooleanValue(reader, "IsPublished");
            Platform = GetStringValue(reader, "PlatformName");
            Model = GetStringValue(reader, "ModelName");
            Importance = GetStringValue(reader, "ImportanceTypeName");
            Sensivity = GetStringValue(reader, "SensivityTypeName");
            // Liability arrives as two columns, a number and its text; a NULL number becomes 0 and
            // a NULL text becomes null.
            DeviceLiability = GetIntValue(reader, "DeviceLiabilityValue");
            DeviceLiabilityText = GetStringValue(reader, "DeviceLiabilityText");
        }

        public int Id { get; set; }
        public int DeviceId { get; set; }
        public string AssignmentType { get; set; }
        public string ManagedBy { get; set; }
        public bool IsActive { get; set; }
        public bool IsPublished { get; set; }
        public string Platform { get; set; }
        public string Model { get; set; }
        public string MinimumOS { get; set; }
        public string Importance { get; set; }
        public string Sensivity { get; set; }
        public int DeviceLiability { get; set; }
        public string DeviceLiabilityText { get; set; }
    }
}
