/*
 * Receives an exported XAML component description through two calls of the same input type, one to
 * register and one to register a version.
 */
using Valnonex.ServiceRepository.Contracts.DataContracts;

namespace Valnonex.ServiceRepository.BizLogic.Components
{
    public interface IImportXamlComponentExtention
    {
        void Register(ExportXamlComponentInfo componentInfo);
        void RegisterVersion(ExportXamlComponentInfo componentInfo);
    }
}
