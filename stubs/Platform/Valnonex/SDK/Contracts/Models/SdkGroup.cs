// Stand-in for the software-distribution server's SDK: a group of the server.
namespace Valnonex.SDK.Contracts.Models
{
    public class SdkGroup
    {
        public string Id { get; set; }

        public string Name { get; set; }
    }
}
