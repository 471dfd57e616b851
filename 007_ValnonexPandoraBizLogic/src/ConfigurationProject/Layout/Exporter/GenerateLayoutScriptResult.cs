/*
 * Gives layout script generation its own result type, adding nothing to the shared base.
 */
using Valnonex.Pandora.BizLogic.ConfigurationProject.ScriptGeneration;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject.Layout.Exporter
{
    public class GenerateLayoutScriptResult : GenerateScriptResultBase
    {
    }
}
