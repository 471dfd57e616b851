/*
 * Holds a request's Authorization, Host and Protocol values as plain settable strings.
 */
#nullable disable
#nullable disable
namespace Valnonex.Pandora.Contracts
{
    public class RequestInfo
    {
        public string Authorization { get; set; }

        public string Host { get; set; }

        public string Protocol { get; set; }
    }
}
