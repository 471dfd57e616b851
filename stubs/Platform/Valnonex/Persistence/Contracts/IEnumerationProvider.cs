// Stand-in for the application platform: reads the values of a pickup (enumeration) class.
using System.Data;

namespace Valnonex.Persistence.Contracts
{
    public interface IEnumerationProvider
    {
        /// <summary>All rows of the pickup class (its table).</summary>
        DataTable GetEnumeration(string pickupName);

        DataTable GetEnumeration(string pickupName, bool unsecure);

        /// <summary>Rows of the pickup class; a non-null discriminator keeps the rows whose Independent flag equals it.</summary>
        DataTable GetEnumeration(string pickupName, bool? independent);
    }
}
