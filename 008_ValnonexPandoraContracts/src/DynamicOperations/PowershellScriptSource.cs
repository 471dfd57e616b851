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
        /// Takes the text from the first case-sensitive "param" to the end of its line, or an empty
        /// string if there is none.
        /// </summary>
        public string ParamBlock => Regex.Match(_script, "param.*(.*)").Value;

        public string Original => _script;

        public static implicit operator PowershellScriptSource(string script)
        {
            return new PowershellScriptSource(script);
        }
    }
}
