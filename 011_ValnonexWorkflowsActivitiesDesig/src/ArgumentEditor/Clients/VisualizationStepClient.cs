/*
 * Wraps three calls to the XAML component service for a single component, identified by the Guid
 * given at construction. Each call runs through the shared ServiceFactoryManager. Exceptions are
 * handed to ServiceClientHelper with the service name and turned into a failure result instead of
 * propagating. The reads return a ServiceResult that carries either the data or an error message
 * looked up by service name, while the update reports success as a bool.
 */
using System;
using Valnonex.ServiceRepository.Contracts.DataContracts;
using Valnonex.ServiceRepository.Contracts.ServiceContracts;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Common;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Common.VisualizationStep;
using Valnonex.Workflows.Activities.Design.Services;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.Clients
{
    internal class VisualizationStepClient
    {
        #region Private Consts

        private const string ServiceName = "XamlComponentService";

        /// <summary>
        /// Fixed for the life of the instance and sent with both visual group calls.
        /// </summary>
        private readonly Guid _componentId;

        #endregion Private Consts

        public VisualizationStepClient(Guid componentId)
        {
            _componentId = componentId;
        }

        public ServiceResult<WorkflowVisualStepLocalizedResourceSet> GetVisualGroup()
        {
            try
            {
                // On success this returns at once; the code after the catch runs only after an
                // exception has been handled.
                var result = ServiceFactoryManager.Instance.Execute<IXamlComponentService, WorkflowVisualStepLocalizedResourceSet>(svc => svc.GetVisualGroupLocalization(_componentId));
                return new ServiceResult<WorkflowVisualStepLocalizedResourceSet>(result);
            }
            catch (Exception e)
            {
                ServiceClientHelper.HandleServiceException(ServiceName, e);
            }

            // The error text comes from the helper, keyed by ServiceName rather than by the
            // exception that was caught.
            var errorMessage = ServiceClientHelper.GetErrorMessage(ServiceName);

            return new ServiceResult<WorkflowVisualStepLocalizedResourceSet>(errorMessage);
        }

        public bool UpdateVisualGroup(WorkflowVisualStepLocalizedResourceSet entry)
        {
            try
            {
                // Success means only that Execute completed without throwing; any exception makes
                // the method return false.
                ServiceFactoryManager.Instance.Execute<IXamlComponentService>(svc => svc.UpdateVisualGroupLocalization(_componentId, entry));

                return true;
            }
            catch (Exception e)
            {
                ServiceClientHelper.HandleServiceException(ServiceName, e);
            }

            return false;
        }

        public ServiceResult<SupportedCultureInfo[]> GetSupportedCultures(int[] supportedCultures)
        {
            try
            {
                // The culture ids array is passed through to the service unchanged; it is not tied
                // to _componentId.
                var result = ServiceFactoryManager.Instance.Execute<IXamlComponentService, SupportedCultureInfo[]>(svc => svc.GetSupportedCultureInfos(supportedCultures));
                return new ServiceResult<SupportedCultureInfo[]>(result);
            }
            catch (Exception e)
            {
                ServiceClientHelper.HandleServiceException(ServiceName, e);
            }

            var errorMessage = ServiceClientHelper.GetErrorMessage(ServiceName);

            return new ServiceResult<SupportedCultureInfo[]>(errorMessage);
        }
    }
}
