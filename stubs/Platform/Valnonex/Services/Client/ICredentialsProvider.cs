// Stand-in for the application platform.
namespace Valnonex.Services.Client
{
    /// <summary>Supplies how and as whom service clients sign in.</summary>
    public interface ICredentialsProvider
    {
    }
}
