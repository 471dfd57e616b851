using System.Collections.Generic;
using Valnonex.Pandora.Contracts.Internationalization;

namespace Valnonex.Pandora.Persistence.Contracts
{
    /// <summary>The display strings of the pickup (enumeration) values with their translations.</summary>
    public interface IPickupLocalizationRepository
    {
        /// <summary>One item per value of every pickup table but the black-listed ones.</summary>
        IEnumerable<LocalizationItemPickup> GetPickupsLocalizableData(HashSet<string> blackList);

        void UpdatePickupData(LocalizationItemPickup item);
    }
}
