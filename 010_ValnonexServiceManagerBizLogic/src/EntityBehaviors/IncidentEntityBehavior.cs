/*
 * Configures incident tickets for the ticket base behavior. It supplies the end-user creation
 * dialog id and the incident ticket type, and reads the default incident category from the service
 * desk configuration each time the property is accessed.
 */
namespace Valnonex.ServiceManager.BizLogic.EntityBehaviors
{
    using System;

    using Valnonex.Hosting.Contracts;
    using Valnonex.ServiceManager.BizLogic.Entities;

    using talnerex.SPS.Contracts.ServiceManager.DataContracts;
    using talnerex.SPS.Utility.GlobalConfiguration;

    public class IncidentEntityBehavior : TicketBaseEntityBehavior<IncidentRecord>
    {
        public IncidentEntityBehavior(IDependencyResolver resolver) : base(resolver)
        {
        }

        protected override Guid? EndUserCreateDialogId
        {
            get
            {
                return new Guid("BBD4F165-9D24-CA95-CD92-08D2FEDBE687");
            }
        }

        protected override TicketType TicketType => TicketType.Incident;

        protected override Guid Category => GlobalConfigurationProvider.Instance.ServiceDeskConfiguration.DefaultCategoryIncidents;
    }
}
