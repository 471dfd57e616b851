/*
 * Configures the shared ticket behavior for service requests: their ticket type, no end-user
 * create dialog, and the default service request category.
 */
namespace Valnonex.ServiceManager.BizLogic.EntityBehaviors
				
				{
    using Valnonex.Hosting.Contracts;
    using Valnonex.ServiceManager.BizLogic.Entities;
    using Valnonex.Persistence;
    using talnerex.SPS.Contracts.ServiceManager.DataContracts;
using talnerex.SPS.Utility.GlobalConfiguration;

    public class ServiceRequestEntityBehavior : TicketBaseEntityBehavior<ServiceRequestRecord>
        {
        public ServiceRequestEntityBehavior(IDependencyResolver resolver)
            : base(resolver)
            {
            }

        /// <summary>
        /// Null means no end-user create dialog ID is supplied.
        /// </summary>
        protected override System.Guid? EndUserCreateDialogId => null;

        protected override TicketType TicketType => TicketType.ServiceRequest;

        /// <summary>
        /// Read from GlobalConfigurationProvider.Instance each time the property is accessed, not
        /// stored in the behavior.
        /// </summary>
        protected override System.Guid Category => GlobalConfigurationProvider.Instance
            .ServiceDeskConfiguration.DefaultCategoryServiceRequests;
        }
    }
