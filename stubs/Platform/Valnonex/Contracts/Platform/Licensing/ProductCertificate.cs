// Stand-in for the application platform: an installed product certificate.
namespace Valnonex.Contracts.Platform.Licensing
{
    public class ProductCertificate
    {
        public string CustomerName { get; set; }
    }
}
