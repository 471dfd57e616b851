/*
 * Records one use of a feature with its application, use case, related objects and an optional
 * object id.
 */
using System;

namespace Valnonex.Pandora.Contracts.FeatureTracking
{
    public class FeatureTrackingData
    {
        public FeatureType Feature { get; set; }
        public string Application { get; set; }
        public FeatureTrackingUseCase UseCase { get; set; }
        public Guid? ObjectId { get; set; }
        /// <summary>
        /// Defaults to Guid.Empty rather than null, so null appears only when it is set explicitly.
        /// </summary>
        public Guid? UserId { get; set; } = Guid.Empty;
        public string[] RelatedObjects { get; set; }
    }
}
