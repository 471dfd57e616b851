/*
 * Declares creating a tracking record, which returns its Guid, and deleting a record by Guid.
 */
using System;

namespace Valnonex.Pandora.Contracts.FeatureTracking
{
    public interface IFeatureTrackingService
    {
        Guid Create(FeatureTrackingData data);

        void Delete(Guid id);
    }
}
