// Stand-in for the application platform: one product of a licence subscription file.
namespace talnerex.SPS.Licensing
{
    public class SubscriptionProduct
    {
        public string Name { get; set; }
    }
}
