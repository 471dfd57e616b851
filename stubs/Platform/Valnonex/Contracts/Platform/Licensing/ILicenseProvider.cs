// Stand-in for the application platform: the licence provider. The stand-in refuses every licence.
using System;

namespace Valnonex.Contracts.Platform.Licensing
{
    public interface ILicenseProvider
    {
        bool IsLicensed(string product);
        bool IsLicensed(string type, Guid id);
        /// <summary>The licensed product version (major).</summary>
        int Version { get; }
        /// <summary>The default product certificate (null: none installed).</summary>
        ProductCertificate DefaultProductCertificate { get; }
        /// <summary>Raised when the installed licences change.</summary>
        event Action OnChange;
    }
}
