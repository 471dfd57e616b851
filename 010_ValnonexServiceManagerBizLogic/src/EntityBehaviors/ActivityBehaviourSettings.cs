namespace Valnonex.ServiceManager.BizLogic.EntityBehaviors
{
    /// <summary>
    /// Settings for <see cref="ActivityBehaviourHelper"/>
    /// </summary>
    public class ActivityBehaviourSettings
    {
        /// <summary>
        /// Keep the original role when the changed item provides no default
        /// </summary>
        public bool KeepOriginalRoleOnEmptyDefaultsFromChangedItem { get; set; }
    }
}
