// Stand-in for the application platform: the error a licence validator raises when it refuses.
using System;

namespace talnerex.SPS.Licensing.LicenseValidators
{
    public class LicenseValidationException : Exception
    {
        public LicenseValidationException(string productName)
            : base("No licence for " + productName + ".")
        {
            ProductName = productName;
        }

        public string ProductName { get; }
    }
}
