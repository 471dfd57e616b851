using Valnonex.Persistence.Contracts;

namespace Valnonex.ServiceManager.BizLogic.Entities
{
    /// <summary>
    /// Entity SPSQuickCallClass
    /// </summary>
	public class QuickCallRecord : DbRecord
	{
		/// <summary>
		/// Helper to access the fragment QuickCallBase
		/// </summary>
		public QuickCallBaseFragment QuickCallBase
        {
			// A quick call combines its own base fragment with the activity template fragment.
			// Both are reached through the same adapter.
			get { return this.Adapter.GetFragment<QuickCallBaseFragment>(); }
        }
        
        /// <summary>
        /// Helper to access the fragment ActivityTemplateBase
        /// </summary>
		public ActivityTemplateBaseFragment ActivityTemplateBase
        {
			get { return this.Adapter.GetFragment<ActivityTemplateBaseFragment>(); }
        }

    }
}
