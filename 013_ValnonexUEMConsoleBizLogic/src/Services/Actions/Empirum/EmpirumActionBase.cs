/*
 * Shared base for the external-system actions in this folder tree. The constructor stores the
 * metadata, then creates the service-store and external-side services that subclasses use. Each
 * subclass shown here implements Execute by checking its metadata type and IsRunable before
 * calling those services, and overrides SetDefaultMetadata to name the operation and set its
 * contract id. BuildActivationDeviceData turns the JSON options of an activate or deactivate
 * request into activation data with flags and a start instruction.
 */
using System;
using Valnonex.Hosting.Contracts;
using Valnonex.SDK.Contracts;
using Valnonex.UEMConsole.Contracts.Models.Actions.Empirum;
using Valnonex.UEMConsole.Contracts.Models.Enums.Empirum;
using Valnonex.UEMConsole.BizLogic.Services.Empirum;
using Valnonex.UEMConsole.Contracts.Services.Actions;
using Valnonex.UEMConsole.Contracts.Services.Empirum;
using Valnonex.UEMConsole.Contracts.Services.ServiceStore;
using Valnonex.UEMConsole.Contracts.Services;
using Valnonex.UEMConsole.BizLogic.Services.ServiceStore;
using Valnonex.UEMConsole.Domain.Models;
using Newtonsoft.Json.Linq;

namespace Valnonex.UEMConsole.BizLogic.Services.Actions.Empirum
{
    public abstract class EmpirumActionBase : IUEMActionProvider
    {
        protected ActionMetadataBase _actionMetaData;
        /// <summary>
        /// Device-action service used by the activate and deactivate actions.
        /// </summary>
        protected IEmpirumDeviceActionService _empirumActionService { get; set; }
        protected IEmpirumAssignmentGroupService _empirumAssignmentService { get; set; }
        protected IAssignmentGroupService _serviceStoreAssignmentService { get; set; }
        protected IServiceStoreSoftwareService _serviceStoreSoftwareService { get; set; }
        protected IServiceStoreDeviceService _serviceStoreDeviceService { get; set; }
        protected IEmpirumSoftwareService _empirumSoftwareService { get; set; }
        protected IEmpirumDeviceService _empirumDeviceService { get; set; }

        /// <summary>
        /// The setter calls SetDefaultMetadata after storing the value, so an override runs every
        /// time metadata is assigned, including from the constructor before any service field is
        /// set. Overrides must therefore touch only ActionMetadata. Assigning null makes the
        /// subclass overrides, which write to ActionMetadata, throw.
        /// </summary>
        public ActionMetadataBase ActionMetadata
        {
            get
            {
                return _actionMetaData;
            }
            set
            {
                _actionMetaData = value;
                SetDefaultMetadata();
            }
        }
        public string JsonMetadata { get; set; }

        /// <summary>
        /// _empirumActionService is resolved from the resolver as IEmpirumDeviceService, while
        /// every other service is built directly with new from the same resolver.
        /// </summary>
        public EmpirumActionBase(IDependencyResolver resolver, Contracts.Services.Actions.ActionMetadataBase actionMetaData)
        {
            ActionMetadata = actionMetaData;
            _empirumAssignmentService = new EmpirumAssignmentGroupService(resolver);
            _empirumActionService = resolver.Get<IEmpirumDeviceService>();
            _serviceStoreAssignmentService = new ServiceStoreAssignmentGroupService(resolver);
            _serviceStoreSoftwareService = new ServiceStoreSoftwareService(resolver);
            _serviceStoreDeviceService = new ServiceStoreDeviceService(resolver);
            _empirumSoftwareService = new EmpirumSoftwareService(resolver);
            _empirumDeviceService = new EmpirumDeviceService(resolver);
        }

        public abstract void Execute();

        /// <summary>
        /// Only ActionMetadata, _empirumActionService and _serviceStoreDeviceService are checked.
        /// The other services come from new in the constructor and so are never null unless a
        /// subclass overwrites them.
        /// </summary>
        public virtual bool IsRunable()
        {
            if (ActionMetadata is null ||
                _empirumActionService is null ||
                _serviceStoreDeviceService is null)
                return false;
            return true;
        }

        protected virtual void SetDefaultMetadata()
        {

        }

        /// <summary>
        /// Starts from the Inventory flag and a RunNow start, then adds the OS, PXE and Software
        /// flags for each JSON property that is present and true; absent properties count as false.
        /// For example, {"OS":true,"Software":true} gives Inventory|OS|Software, no rollout time
        /// and Wol "runnow".
        /// </summary>
        protected EmpirumActivationDeviceData BuildActivationDeviceData(EmpirumActionType activationAction, UEMDeviceDomain device, string additionalParams)
        {
            var flag = EmpirumActivationFlags.Inventory;
            DateTime? rolloutTime = null;
            var rolloutMode = EmpirumRolloutStartMode.RunNow;

            if (!string.IsNullOrEmpty(additionalParams))
            {
                // JObject.Parse throws on text that is not a JSON object, such as a bare array.
                var result = JObject.Parse(additionalParams);
                var updateOs = (result["OS"] != null) ? result.SelectToken("OS").Value<bool>() : false;
                var updatePxe = (result["PXE"] != null) ? result.SelectToken("PXE").Value<bool>() : false;
                var updateSoftware = (result["Software"] != null) ? result.SelectToken("Software").Value<bool>() : false;
                rolloutTime = (result["RolloutStart"] != null) ? result.SelectToken("RolloutStart").Value<DateTime>() : (DateTime?)null;
                // RolloutStartMode is read as an int and cast to the enum without a range check; a
                // number matching neither ExecuteAt nor RunNow leaves Wol unset below.
                rolloutMode = (result["RolloutStartMode"] != null) ? (EmpirumRolloutStartMode)result.SelectToken("RolloutStartMode").Value<int>() : EmpirumRolloutStartMode.RunNow;

                if (updateOs)
                {
                    flag |= EmpirumActivationFlags.OS;
                }
                if (updatePxe)
                {
                    flag |= EmpirumActivationFlags.PXE;
                }
                if (updateSoftware)
                {
                    flag |= EmpirumActivationFlags.Software;
                }
            }
            else
            {
                // Empty or null options keep just the Inventory flag, a null rollout time and
                // RunNow.
                flag = EmpirumActivationFlags.Inventory;
            }

            // The third constructor argument is always null, and the scope is fixed to
            // ActivationScope.Client.
            var activationData = new EmpirumActivationDeviceData(activationAction, device, null, ActivationScope.Client, flag);

            // ExecuteAt with a time writes it as dd.MM.yyyy HH:mm:ss on a 24-hour clock, and the
            // colons follow the current culture's time separator. ExecuteAt without RolloutStart
            // fails both branches and leaves Wol unset.
            if (rolloutTime != null && rolloutMode == EmpirumRolloutStartMode.ExecuteAt)
            {
                activationData.Wol = rolloutTime.Value.ToString("dd.MM.yyyy HH:mm:ss");
            }
            else if (rolloutMode == EmpirumRolloutStartMode.RunNow)
            {
                // RunNow, whether given or defaulted, sends the literal runnow instead of a time,
                // even when RolloutStart was supplied.
                activationData.Wol = "runnow";
            }

            return activationData;
        }
    }
}
