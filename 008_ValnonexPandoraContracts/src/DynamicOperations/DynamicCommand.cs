/*
 * Pairs a PowerShell script source with its parameters. The constructor starts Parameters as an
 * empty array, so it is not null unless it is replaced.
 */
using Valnonex.Powershell.Contracts.Operations;

namespace Valnonex.Pandora.Contracts.DynamicOperations
{
    public class DynamicCommand
    {
        public PowershellScriptSource Script { get; set; }
        public DynamicParameter[] Parameters { get; set; }

        public DynamicCommand()
        {
            Parameters = new DynamicParameter[] { };
        }
    }
}
