/*
 * Collects generated script lines and exposes them joined into one text, one item per line, using
 * the platform newline.
 */
using System.Collections.Generic;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject.ScriptGeneration
{
    public abstract class GenerateScriptResultBase
    {
        public List<string> ScriptItems { get; set; }

        /// <summary>
        /// A null list yields an empty string.
        /// </summary>
        public string Script => ScriptItems != null
            ? string.Join(System.Environment.NewLine, ScriptItems)
            : string.Empty;

        public GenerateScriptResultBase()
        {
            ScriptItems = new List<string>();
        }

    }
}
