/*
 * Bundles a device id, a numeric device type and an activation code.
 */
namespace Valnonex.MobileManagement.BizLogic.Api.DataContracts
{
    public class MobileDeviceOperationInfo
    {
        public int DeviceId { get; set; }
        public int DeviceType { get; set; }
        public string ActivationCode { get; set; }
    }
}
