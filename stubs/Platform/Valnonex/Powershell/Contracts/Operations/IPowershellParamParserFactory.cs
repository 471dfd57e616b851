// Stand-in for the application platform.
namespace Valnonex.Powershell.Contracts.Operations
{
    public interface IPowershellParamParserFactory
    {
        /// <summary>A parser of the script's param(...) block.</summary>
        IPowershellParamParser Create(string script);
    }
}
