// ReSharper disable CheckNamespace
namespace Valnonex.MobileManagement.BizLogic.Api.DataContracts
    // ReSharper restore CheckNamespace
{
    public class MobileDeviceSearchCriteria
    {
        public bool ExactMatch { get; set; }
        /// <summary>
        /// DeviceUID is a raw byte array, while the other identifiers are a string serial number, a
        /// name and an int Id.
        /// </summary>
        public byte[] DeviceUID { get; set; }
        public string SerialNumber { get; set; }
        public string Name { get; set; }
        public int Id { get; set; }
    }
}
