using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Contracts
{
    /// <summary>
    /// Provider of object change tracking info
    /// </summary>
    public interface IObjectChangeTrackingInfo
    {
        /// <summary>
        /// The provider of tracking info only tracks changes on objects that don't belong to a service request. This includes:
        /// object creation, deletion and updating. A tracking object has to be saved by ObjectChangeTrackingService and then
        /// the effect of the change is visible when viewing the tracking history record on the changed object through ServicePortal.
        /// Only the creator of the tracking history object can view and delete it through ServicePortal.
        /// </summary>
        /// <param name="context">Behavior action scope</param>
        /// <returns></returns>
        bool IsTracked(BehaviorActionContext context);
    }
}
