/*
 * Tells whether the certificate named by a string key is valid.
 */
namespace Valnonex.Pandora.Contracts
{
    public interface ICertificateValidator
    {
        bool IsCertificateValid(string certificateKey);
    }
}
