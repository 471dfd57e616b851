/*
 * Picks the validator model provider for a validation target by matching the target's runtime
 * type: the flow document, the if-else, parallel and for-each activities, plain activities,
 * triggers, and strings (action properties). Each provider is given the dependency resolver. Most
 * are also given the flow action service, but the flow-level provider is given this factory itself
 * instead. A target of any other type raises a PandoraException naming that type.
 */
using Valnonex.DWP.Workflows.BizLogic.Validation.Validators.DerivedActivitiesValidators;
using Valnonex.DWP.Workflows.Contracts;
using Valnonex.DWP.Workflows.Contracts.Document;
using Valnonex.DWP.Workflows.Contracts.Document.ActivityItems;
using Valnonex.DWP.Workflows.Contracts.Services;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Validation;
using Valnonex.Hosting.Contracts;
using Valnonex.Common;

namespace Valnonex.DWP.Workflows.BizLogic.Validation
{
	public class ValidatorModelProviderFactory : IValidatorModelProviderFactory
	{
		private readonly IDependencyResolver dependencyResolver;
		private readonly IFlowActionService actionService;

		public ValidatorModelProviderFactory(IDependencyResolver resolver, IFlowActionService actionService)
		{
			this.dependencyResolver = resolver;
			this.actionService = actionService;
		}

		public IValidatorModelProvider Create(object target, FlowDocumentModel documentModel)
		{
			// Arms are tested top to bottom and the first match wins. So an earlier item type that
			// is also a FlowActivityItem goes to its own provider, not to
			// FlowActionValidatorProvider.
			return target switch
			{
				FlowDocumentModel => new FlowValidatorProvider(this.dependencyResolver, this),
				IfElseFlowActivityItem => new IfElseActivityValidatorProvider(this.dependencyResolver, this.actionService),
				ParallelFlowActivityItem => new ParallelActivityValidator(this.dependencyResolver, this.actionService),
				ForEachActivityItem => new ForEachActivityValidator(this.dependencyResolver, this.actionService),
				FlowActivityItem => new FlowActionValidatorProvider(this.dependencyResolver, this.actionService),
				FlowTriggerItem => new FlowTriggerValidatorProvider(this.dependencyResolver, this.actionService),
				string => new FlowActionPropertyValidatorProvider(this.dependencyResolver, this.actionService),
				_ => throw new PandoraException("There is no validator of specified type: " + target.GetType().Name),
			};
		}
	}
}
