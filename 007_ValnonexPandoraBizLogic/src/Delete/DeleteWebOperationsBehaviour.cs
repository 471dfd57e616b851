/*
 * Delete behaviour for web operations that returns an empty mapper list and otherwise leaves every
 * step to the common solution builder base class.
 */
using Valnonex.Contracts.Common;
using Valnonex.Contracts.PowerShell;
using Valnonex.Hosting.Contracts;
using Valnonex.Pandora.Contracts.ConfigurationProject;
using Valnonex.Common;
using Valnonex.BizLogic.Client.CascadeDelete;

namespace Valnonex.Pandora.BizLogic.Delete
{
	public class DeleteWebOperationsBehaviour : CommonSolutionBuilderDeletBehavior
	{                
		public DeleteWebOperationsBehaviour(IDependencyResolver dependencyResolver)
			: base(dependencyResolver)
		{ }

		public override DeleteObjectRelatedObjectsMapper[] GetRelatedObjectMappers()
		{
			return new DeleteObjectRelatedObjectsMapper[] { };
		}
	}
}
