// Stand-in for the software-distribution server's SDK: a software package of the server.
namespace Valnonex.SDK.Contracts.Models
{
    public class SdkPackage
    {
        public string Id { get; set; }

        public string Name { get; set; }
    }
}
