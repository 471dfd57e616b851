namespace Valnonex.ServiceManager.BizLogic.Entities
{
    /// <summary>
    /// Record for Service Request type
    /// </summary>
    public class ServiceRequestRecord : TicketRecord
    {

        /// <summary>
        /// Overrides the ticket type name so that service requests report their own type.
        /// </summary>
        public override string TypeName => "SPSActivityTypeServiceRequest";
    }
}
