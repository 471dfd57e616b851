/*
 * Declares building a DynamicCommand from a PowerShell script source, parameter descriptions and
 * separate arrays of query string, path and body parameters.
 */
using Valnonex.Powershell.Contracts.Operations;

namespace Valnonex.Pandora.Contracts.DynamicOperations
{
    public interface IDynamicCommandFactory
    {
        DynamicCommand Create(PowershellScriptSource script, OperationParameterDescription[] parameterSpecs, DynamicParameter[] queryStringParameters, DynamicParameter[] pathParameters, DynamicParameter[] bodyParameters);
    }
}
