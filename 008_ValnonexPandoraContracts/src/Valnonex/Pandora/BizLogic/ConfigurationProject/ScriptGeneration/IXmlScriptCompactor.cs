using System.Collections.Generic;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject.ScriptGeneration
{
    /// <summary>
    /// Joins several XML data scripts into one under the given root element.
    /// </summary>
    public interface IXmlScriptCompactor
    {
        string Compact(string root, List<string> scripts);
    }
}
