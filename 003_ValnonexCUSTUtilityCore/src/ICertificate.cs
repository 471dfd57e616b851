/*
 * Read-only contract for license certificate data: identity, validity window, key, installation
 * binding, count, option, product and customer, all exposed as getters only.
 */
using System;

namespace Valnonex.CUSTUtility.Core
{
    /// <summary>
    /// Certificate
    /// </summary>
    public interface ICertificate
    {
        string ID { get; }

        DateTime CreationDate { get; }

        DateTime ValidUntil { get; }

        string LicenseKey { get; }
        
        string UniqueInstallationID { get; }

        int Count { get; }

        string Option { get;  }

        string Product { get; }

        string CustomerName { get; }
    }
}
