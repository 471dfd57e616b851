// Stand-in for the application platform.
namespace Valnonex.Contracts.Platform.Schema.DataContracts
{
    [System.Flags]
    public enum DataDefinitionRequestOptions
    {
        None = 0,
        Dialogs = 1,
    }
}
