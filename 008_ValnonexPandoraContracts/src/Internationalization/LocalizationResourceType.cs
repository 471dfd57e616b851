/*
 * Three resource scopes: Local at 0 as the default, Global at 1 and DataModel at 2.
 */
namespace Valnonex.Pandora.Contracts.Internationalization
{
    public enum LocalizationResourceType
    {
        Local,
        Global,
        DataModel
    }
}
