/*
 * Common base for ServiceStore actions. It holds the action metadata and the three ServiceStore
 * services that subclasses use in Execute. Assigning ActionMetadata always calls the virtual
 * SetDefaultMetaData, so subclasses stamp their operation name and contract id as soon as metadata
 * is set, including during construction.
 */
using Valnonex.Hosting.Contracts;
using Valnonex.UEMConsole.BizLogic.Services.ServiceStore;
using Valnonex.UEMConsole.Contracts.Services.Empirum;
using Valnonex.UEMConsole.Contracts.Services.ServiceStore;
using Valnonex.UEMConsole.Contracts.Services.Actions;

namespace Valnonex.UEMConsole.BizLogic.Services.Actions.ServiceStore
{
    public abstract class ServiceStoreActionBase : IUEMActionProvider
    {
        #region private fields

        /// <summary>
        /// Backing field for ActionMetadata. Writing the property instead of this field is what
        /// triggers SetDefaultMetaData.
        /// </summary>
        protected ActionMetadataBase _actionMetaData;
        #endregion

        #region Properties

        public abstract void Execute();

        public ActionMetadataBase ActionMetadata
        {
            get { return _actionMetaData; }
            // Every assignment, including one to null, calls SetDefaultMetaData. Overrides that
            // write to the metadata therefore need a non-null value.
            set
            {
                _actionMetaData = value;
                SetDefaultMetaData();
            }
        }

        protected IServiceStoreAssignmentGroupService _serviceStoreAssignmentService { get; set; }
        protected IServiceStoreSoftwareService _serviceStoreSoftwareService { get; set; }
        protected IServiceStoreDeviceService _serviceStoreDeviceService { get; set; }
        /// <summary>
        /// Shared contract id that subclasses may pass to new Guid when they have no id of their
        /// own.
        /// </summary>
        protected const string ContractId = "3EBF8849-9BED-420E-A7D9-8B3EEEEEB6B1";

        public string JsonMetadata { get; set; }

        #endregion


        public ServiceStoreActionBase(IDependencyResolver resolver, ActionMetadataBase actionMetaData)
        {
            // Metadata is set before the services are created. An override of SetDefaultMetaData
            // that runs here therefore sees all three service properties still null.
            ActionMetadata = actionMetaData;
            _serviceStoreAssignmentService = new ServiceStoreAssignmentGroupService(resolver);
            _serviceStoreSoftwareService = new ServiceStoreSoftwareService(resolver);
            _serviceStoreDeviceService = new ServiceStoreDeviceService(resolver);

        }

        /// <summary>
        /// True exactly when metadata has been set. Subclasses check this before touching any
        /// service.
        /// </summary>
        public virtual bool IsRunable()
        {
           if(ActionMetadata!=null)
                return true;
            return false;
        }

        protected virtual void SetDefaultMetaData()
        {
            
        }

    }
}
