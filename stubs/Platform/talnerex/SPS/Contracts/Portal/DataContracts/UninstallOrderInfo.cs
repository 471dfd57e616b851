// Stand-in for the application platform: recipient and delivery of a portal order that removes or repairs installations.
using System;

namespace talnerex.SPS.Contracts.Portal.DataContracts
{
    public class UninstallOrderInfo
    {
        public Guid RecipientID { get; set; }
        public Guid DeliveryUserID { get; set; }
        public Guid DeliveryLocationID { get; set; }
        public bool IsDeliveryToAddress { get; set; }
        public bool AutomaticApproval { get; set; }
    }
}
