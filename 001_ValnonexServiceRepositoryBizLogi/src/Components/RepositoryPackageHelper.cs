/*
 * Walks a repository package with a visitor: each category, then the XAML components, then the
 * package itself.
 */
using System.Linq;
using Valnonex.ServiceRepository.Contracts.DataContracts;

namespace Valnonex.ServiceRepository.BizLogic.Components
{
	public static class RepositoryPackageHelper
	{
		public static void Accept(this RepositoryPackage package, IRepositoryPackageVisitor visitor)
		{
			foreach (var c in package.Categories)
			{
				c.Accept(visitor);
			}

			// Two passes visit every component that is not a workflow step composition before any
			// composition, keeping list order inside each group, and the package is visited only
			// after all its parts.
			foreach (var xamlComponentInfo in package.XamlComponents
				.Where(c=>c.Type != ComponentType.WorkflowStepComposition))
			{
				xamlComponentInfo.Accept(visitor);
			}

			foreach (var xamlComponentInfo in package.XamlComponents
                .Where(c => c.Type == ComponentType.WorkflowStepComposition))
			{
				xamlComponentInfo.Accept(visitor);
			}

			visitor.Visit(package);
		}

		public static void Accept(this ExportXamlComponentInfo c, IRepositoryPackageVisitor visitor)
		{
			visitor.Visit(c);
		}

		public static void Accept(this ExportRepositoryCategoryInfo c, IRepositoryPackageVisitor visitor)
		{
			visitor.Visit(c);
		}
	}
}
