/*
 * Attaches the shared CommonSolutionBuilderBehavior handling to StructureRecord without adding any
 * rules; the constructor only passes the resolver to the base.
 */
using Valnonex.Hosting.Contracts;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.DataQuery.Filter;
using Valnonex.Pandora.Persistence.Contracts.Entities;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.BizLogic.Behaviors
{
	public class StructureBehavior: CommonSolutionBuilderBehavior<StructureRecord>
	{
		public StructureBehavior(IDependencyResolver dependencyResolver) : base(dependencyResolver)
		{
		}

	}
}
