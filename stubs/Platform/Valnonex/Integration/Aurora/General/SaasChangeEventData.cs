// Stand-in for the application platform: the application a SaaS change event is about.
namespace Valnonex.Integration.Aurora.General
{
    public class SaasChangeEventData
    {
        public string SourceId { get; set; }

        public string State { get; set; }

        public string PortfolioType { get; set; }
    }
}
