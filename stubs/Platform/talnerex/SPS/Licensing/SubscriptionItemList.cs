// Stand-in for the application platform: a licence subscription file (XML, read with XmlSerializer).
using System.Collections.Generic;

namespace talnerex.SPS.Licensing
{
    public class SubscriptionItemList
    {
        /// <summary>The product the subscription itself stands for.</summary>
        public string Subscription { get; set; }

        public List<SubscriptionProduct> Products { get; set; } = new List<SubscriptionProduct>();
    }
}
