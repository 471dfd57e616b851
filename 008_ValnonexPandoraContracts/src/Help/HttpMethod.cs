/*
 * HTTP verbs from None at 0, the default, through Get at 1 to Delete at 4.
 */
namespace Valnonex.Pandora.Contracts.Help
{
    public enum HttpMethod
    {
        None = 0,
        Get,
        Post,
        Put,
        Delete
    }
}
