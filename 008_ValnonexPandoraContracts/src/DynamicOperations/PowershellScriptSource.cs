using Valnonex.Powershell.Contracts.Operations;
using System.Text.RegularExpressions;

namespace Valnonex.Pandora.Contracts.DynamicOperations
{
    public class PowershellScriptSource
    {
        private readonly string _script;

        public PowershellScriptSource(string scriptText)
        {
            _script = scriptText;
        }

        public string NoCustomAnnotations => LocationAnnotation.RemoveAnnotationsRegardlessOfCase(_script);

        /// <summary>
        /// Takes the first case-sensitive "param" with its parenthesized block, over several lines
        /// and nested parentheses, or an empty string if there is none.
        /// </summary>
        public string ParamBlock => Regex.Match(_script, @"param\s*\((?>[^()]+|\((?<open>)|\)(?<-open>))*(?(open)(?!))\)").Value;

        public string Original => _script;

        public static implicit operator PowershellScriptSource(string script)
        {
            return new PowershellScriptSource(script);
        }
    }
}
