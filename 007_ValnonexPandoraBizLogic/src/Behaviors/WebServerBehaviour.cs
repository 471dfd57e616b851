/*
 * Adds one removal rule for server records: removing the record whose id equals the fixed
 * identifier below throws UnableDeleteDefaultServer, and the method returns without action for any
 * other server.
 */
using System;
using Valnonex.Hosting.Contracts;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Pandora.Persistence.Contracts.Entities;
using Valnonex.Persistence.Contracts;
using Valnonex.Common;

namespace Valnonex.Pandora.BizLogic.Behaviors
{
	/// <summary>
	/// Handles all events related to Web Server entity SolutionBuilder objects
	/// </summary>
	public class WebServerBehaviour : CommonSolutionBuilderBehavior<ServerRecord>
	{
		public WebServerBehaviour(IDependencyResolver dependencyResolver) : base(dependencyResolver)
		{
		}

		public override void OnRemoving(ServerRecord dbRecord, BehaviorActionContext context)
		{
			const string defaultServerId = "a90d7a09-0fa9-E711-A182-F079595B3EC7";
			// Guid.Parse ignores the case of hex letters, so the mixed-case constant compares by
			// value with the stored id.
			if(dbRecord.Server.Id == Guid.Parse(defaultServerId))
			{
				throw new PandoraException("UnableDeleteDefaultServer",
                    "Unable to delete Default Web Server");
			}
		}
	}
}
