// Stand-in for the application platform: what a resource lookup returns for a missing key.
namespace Valnonex.Resources
{
    public enum ResourceRetrievingOption
    {
        KeyIfNotFound = 0,
        NullIfNotFound = 1
    }
}
