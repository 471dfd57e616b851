using System;

namespace Valnonex.ServiceRepository.Contracts.ServiceContracts
{
    /// <summary>
    /// Client side of the repository's workflow component service: the calls the designer makes
    /// for component arguments and localized texts.
    /// </summary>
    public interface IXamlComponentService
    {
        WorkflowArgumentDescriptor[] GetComponentArguments(Guid componentId);

        Valnonex.ServiceRepository.Contracts.DataContracts.WorkflowVisualStepLocalizedResourceSet GetVisualGroupLocalization(Guid componentId);

        void UpdateVisualGroupLocalization(Guid componentId, Valnonex.ServiceRepository.Contracts.DataContracts.WorkflowVisualStepLocalizedResourceSet entry);

        Valnonex.ServiceRepository.Contracts.DataContracts.SupportedCultureInfo[] GetSupportedCultureInfos(int[] supportedCultures);

        Valnonex.ServiceRepository.Contracts.DataContracts.SupportedCultureInfo[] GetMailCultureInfos(int[] supportedCultures);

        Valnonex.ServiceRepository.Contracts.DataContracts.XamlComponentVersionLocalizedResourceSet GetPendingChangesLocalizedString(Guid componentId, string key);

        void UpdatePendingChangesLocalizedString(Guid componentId, string key, Valnonex.ServiceRepository.Contracts.DataContracts.XamlComponentVersionLocalizedResourceSet localizationSet);
    }

    /// <summary>
    /// One argument a workflow component declares; Direction holds an ArgumentDirection name.
    /// </summary>
    public class WorkflowArgumentDescriptor
    {
        public string Name { get; set; }

        public string TypeName { get; set; }

        public string Direction { get; set; }
    }
}
