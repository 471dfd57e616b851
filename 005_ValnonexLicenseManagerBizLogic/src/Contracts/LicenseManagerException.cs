using System;

namespace Valnonex.Contracts.LicenseManagement
{
    /// <summary>
    /// A licence management rule refused an operation (for example a save the entity behaviours reject).
    /// </summary>
    [Serializable]
    public class LicenseManagerException : Exception
    {
        public LicenseManagerException(string message)
            : base(message)
        {
        }

        public LicenseManagerException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
