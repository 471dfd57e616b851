namespace Valnonex.ServiceManager.BizLogic.Entities
{
    using Valnonex.Persistence.Contracts;

    /// <summary>
    /// Record for ticket type
    /// </summary>
    public class TicketRecord : ActivityBaseRecord
    {
        /// <summary>
        /// Helper to access the fragment ActivityIncidentFragment
        /// </summary>
        public ActivityIncidentFragment ActivityIncident
        {
            get { return this.Adapter.GetFragment<ActivityIncidentFragment>(); }
        }

        /// <summary>
        /// Virtual so that subtypes such as service requests can report their own type name while
        /// sharing the incident fragment.
        /// </summary>
        public virtual string TypeName => "SPSActivityTypeTicket";
    }
}
