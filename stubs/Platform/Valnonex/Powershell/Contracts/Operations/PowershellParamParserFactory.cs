// Stand-in for the application platform.
namespace Valnonex.Powershell.Contracts.Operations
{
    public class PowershellParamParserFactory : IPowershellParamParserFactory
    {
        public IPowershellParamParser Create(string script) => new PowershellParamParser(script);
    }
}
