/*
 * A TicketRecord whose TypeName returns the incident type string that TicketEntityBehavior also
 * matches on.
 */
namespace Valnonex.ServiceManager.BizLogic.Entities
{
    public class IncidentRecord : TicketRecord
    {
        public override string TypeName
        {
            get { return "SPSActivityTypeIncident"; }
        }
    }
}
