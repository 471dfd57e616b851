// Stand-in for the application platform: an argument every workflow of an integration context must have.
namespace Valnonex.Workflows.BizLogic.Configuration
{
    public class IntegrationContextArgument
    {
        public string Name { get; set; }
        public IntegrationContextArgumentDirection Direction { get; set; }
        /// <summary>The argument's type name.</summary>
        public string Type { get; set; }
    }
}
