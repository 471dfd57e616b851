using Valnonex.Hosting.Contracts;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Pandora.Persistence.Contracts.Entities;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.BizLogic.Behaviors
{
	/// <summary>
	/// Handles all events related to Web Service entity SolutionBuilder objects
	/// </summary>
	public class WebServiceBehaviour : CommonSolutionBuilderBehavior<ServiceRecord>
	{
		/// <summary>
		/// No rules beyond CommonSolutionBuilderBehavior; the class only binds it to ServiceRecord.
		/// </summary>
		public WebServiceBehaviour(IDependencyResolver dependencyResolver) : base(dependencyResolver)
		{
		}
	}
}
