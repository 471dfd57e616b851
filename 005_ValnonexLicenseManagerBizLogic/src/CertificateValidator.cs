namespace Valnonex.LicenseManager.BizLogic
{
    using talnerex.SPS.Licensing;
    using Valnonex.Pandora.Contracts;

    /// <summary>
    /// Certificate (licensed feature) checks of the user interface, answered by the platform's licensing.
    /// </summary>
    public class CertificateValidator : ICertificateValidator
    {
        public bool IsCertificateValid(string certificateKey) => Provider.Instance.IsLicensed(certificateKey);
    }
}
