/*
 * Visitor over exported repository data, with one Visit overload for each of category, XAML
 * component and whole package.
 */
using Valnonex.ServiceRepository.Contracts.DataContracts;

namespace Valnonex.ServiceRepository.BizLogic.Components
{
    public interface IRepositoryPackageVisitor
    {
        void Visit(ExportRepositoryCategoryInfo category);
        void Visit(ExportXamlComponentInfo component);
        void Visit(RepositoryPackage package);
    }
}
