// Stand-in for the application platform: where an operation parameter comes from.
namespace Valnonex.Services.Description.Contracts
{
    public enum ApiParameterSource
    {
        Body = 0,
        Query = 1,
        Path = 2,
        Argument = 3
    }
}
