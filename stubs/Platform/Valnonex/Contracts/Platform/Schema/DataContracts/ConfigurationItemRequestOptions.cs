// Stand-in for the application platform.
namespace Valnonex.Contracts.Platform.Schema.DataContracts
{
    [System.Flags]
    public enum ConfigurationItemRequestOptions
    {
        None = 0,
        AllowSubTypes = 1,
    }
}
