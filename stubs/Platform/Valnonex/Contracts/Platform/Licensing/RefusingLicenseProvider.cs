// Stand-in for the application platform: the licence provider, which refuses every product and has no certificate.
using System;

namespace Valnonex.Contracts.Platform.Licensing
{
    public class RefusingLicenseProvider : ILicenseProvider
    {
        public bool IsLicensed(string product) => false;
        public bool IsLicensed(string type, Guid id) => false;
        public int Version => 1;
        public ProductCertificate DefaultProductCertificate => null;
        public event Action OnChange { add { } remove { } }
    }
}
