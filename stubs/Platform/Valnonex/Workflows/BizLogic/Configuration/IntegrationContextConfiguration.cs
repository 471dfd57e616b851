// Stand-in for the application platform: an integration context (pickup value) with its required arguments.
namespace Valnonex.Workflows.BizLogic.Configuration
{
    public class IntegrationContextConfiguration
    {
        public int Value { get; set; }
        public string DisplayString { get; set; }
        public IntegrationContextArgument[] Arguments { get; set; }
    }
}
