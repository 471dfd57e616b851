// Stand-in for the application platform: direction of an argument an integration context requires.
namespace Valnonex.Workflows.BizLogic.Configuration
{
    public enum IntegrationContextArgumentDirection
    {
        In = 0,
        Out = 1,
        InOut = 2
    }
}
