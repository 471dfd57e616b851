// Stand-in for the application platform: a licence certificate that cannot be read.
using System;

namespace talnerex.SPS.Licensing
{
    public class CertificateInvalidException : Exception
    {
        public CertificateInvalidException(string message) : base(message)
        {
        }

        public CertificateInvalidException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
