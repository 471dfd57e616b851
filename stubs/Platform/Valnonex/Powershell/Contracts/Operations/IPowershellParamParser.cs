// Stand-in for the application platform.
using System.Collections.Generic;

namespace Valnonex.Powershell.Contracts.Operations
{
    /// <summary>The parameters a script's param(...) block declares.</summary>
    public interface IPowershellParamParser
    {
        /// <summary>Name, PowerShell type (null: untyped), location (Query, Path or Body) and whether the parameter is mandatory.</summary>
        IReadOnlyList<(string Name, string Type, string Location, bool Mandatory)> Parameters { get; }
    }
}
