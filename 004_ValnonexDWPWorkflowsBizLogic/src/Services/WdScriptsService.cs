using Valnonex.DWP.Workflows.Contracts.Services;

namespace Valnonex.DWP.Workflows.BizLogic.Services
{
    /// <summary>The designer's script service: registered for the designer clients; nothing in this module calls it.</summary>
    public class WdScriptsService : IWdScriptsService
    {
    }
}
