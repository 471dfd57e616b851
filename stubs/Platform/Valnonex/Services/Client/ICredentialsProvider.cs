// Stand-in for the application platform.
using System;
namespace Valnonex.Services.Client
{
    /// <summary>Supplies how and as whom service clients sign in.</summary>
    public interface ICredentialsProvider
    {
        AuthenticationType AuthenticationType { get; set; }
        string UserName { get; set; }
        string Password { get; set; }
        string JwtToken { get; set; }
        bool UseHttps { get; set; }
        string ServerName { get; set; }
        string ServiceIdentity { get; set; }

        /// <summary>Refreshes the credentials after a failed call; false when nothing changed.</summary>
        bool UpdateCredentials(Exception ex);
    }
}
