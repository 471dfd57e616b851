// Stand-in for the application platform: a currency of the global configuration.
namespace talnerex.SPS.Utility.GlobalConfiguration
{
    public class CurrencyInfo
    {
        public string CurrencyCode { get; set; }
    }
}
