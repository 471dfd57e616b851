/*
 * Declares certificate lookup, managed objects, a cache clear and expiry checks, where the main
 * certificate check returns a nullable end date through an out parameter.
 */
using System;

namespace Valnonex.Pandora.Contracts.Licensing
{
    public interface ILicenseCertificatesManager
    {
        LicenseCertificate[] GetCertificates();
        ManagedObjects GetManagedObjects();
        void ClearCache();
        bool IsEsmMainCertificateExpiring(out DateTime? validUntil);
        bool IsCertificateExpiring(LicenseCertificate cert);
        string MainCertificateName { get; }
    }
}
