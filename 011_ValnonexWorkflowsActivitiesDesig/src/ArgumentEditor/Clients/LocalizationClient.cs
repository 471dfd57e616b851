/*
 * Loads the pending-changes localized string set for one component and key from the XAML component
 * service, lets the caller edit the entry for that key, and sends the set back. GetLocalization
 * fetches the set once and reuses the cached copy on later calls. After a successful
 * UpdateLocalization the cache is cleared, so the next read fetches fresh data. Service exceptions
 * are caught and passed to ServiceClientHelper, and the methods then return an error result or
 * false.
 */
using Valnonex.ServiceRepository.Contracts.DataContracts;
using Valnonex.ServiceRepository.Contracts.ServiceContracts;
using Valnonex.Workflows.Activities.Design.Services;
using System;
using System.Linq;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.Clients
{
    internal class LocalizationClient
    {
        const string ServiceName = "XamlComponentService";

        private readonly Guid _componentId;
        private readonly String _key;

        /// <summary>
        /// Cached set shared by GetLocalization and UpdateLocalization; null means it has not been
        /// loaded yet or was cleared after a successful update.
        /// </summary>
        private XamlComponentVersionLocalizedResourceSet _localizationSet;

        public LocalizationClient(Guid componentId, String key)
        {
            _componentId = componentId;
            _key = key;
        }

        public ServiceResult<LocalizedResource<StringResource, StringResourceLocalization>> GetLocalization()
        {
            // The service is only called while nothing is cached, so edits made to the returned
            // entry survive repeated GetLocalization calls until they are saved.
            if (_localizationSet == null)
            {
                try
                {
                    _localizationSet = ServiceFactoryManager.Instance.Execute<IXamlComponentService, XamlComponentVersionLocalizedResourceSet>(svc => svc.GetPendingChangesLocalizedString(_componentId, _key));
                }
                catch (Exception ex)
                {
                    ServiceClientHelper.HandleServiceException(ServiceName, ex);
                    return new ServiceResult<LocalizedResource<StringResource, StringResourceLocalization>>(ServiceClientHelper.GetErrorMessage(ServiceName));
                }
            }

            // The component's set may not yet contain the key.
            var localizedString = _localizationSet.VersionLocalizedStrings.FirstOrDefault(it => it.Entity.Key == _key);

            if (localizedString == null)
            {
                // When the key is missing, an entry with no localization is added to the cached
                // set, so the caller always gets something to edit and UpdateLocalization sends
                // the new key along with the rest.
                _localizationSet.VersionLocalizedStrings.Add(new StringResource() { Key = _key }, null);
                // The lookup runs again because the caller needs the wrapper that the collection
                // creates, not the bare StringResource.
                localizedString = _localizationSet.VersionLocalizedStrings.FirstOrDefault(it => it.Entity.Key == _key);
            }

            return new ServiceResult<LocalizedResource<StringResource, StringResourceLocalization>>(localizedString);
        }


        public ServiceResult<SupportedCultureInfo[]> GetSupportedCultures(int[] supportedCultures)
        {
            try
            {
                var result = ServiceFactoryManager.Instance.Execute<IXamlComponentService, SupportedCultureInfo[]>(svc => svc.GetMailCultureInfos(supportedCultures));
                return new ServiceResult<SupportedCultureInfo[]>(result);
            }
            catch (Exception ex)
            {
                ServiceClientHelper.HandleServiceException(ServiceName, ex);
                return new ServiceResult<SupportedCultureInfo[]>(ServiceClientHelper.GetErrorMessage(ServiceName));
            }
        }

        public bool UpdateLocalization()
        {
            try
            {
                ServiceFactoryManager.Instance.Execute<IXamlComponentService>(svc => svc.UpdatePendingChangesLocalizedString(_componentId, _key, _localizationSet));
                // The cache is dropped only after the service call returns, so a failed update
                // keeps the edits for another attempt.
                _localizationSet = null;
                return true;
            }
            catch (Exception ex)
            {
                ServiceClientHelper.HandleServiceException(ServiceName, ex);
                return false;
            }
        }

    }
}
