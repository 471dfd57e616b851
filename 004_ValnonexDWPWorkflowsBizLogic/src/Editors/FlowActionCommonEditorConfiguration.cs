/*
 * Empty configuration type for editors that read no settings; its implicit parameterless
 * constructor meets the base class's new() constraint.
 */
using Valnonex.DWP.Workflows.Contracts.Editors;
using Valnonex.DWP.Workflows.Contracts.Services;
using WorkflowBuilder.Custom.Configurations.Editors;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Actions;

namespace Valnonex.DWP.Workflows.BizLogic.Editors
{
	public class FlowActionCommonEditorConfiguration : IFlowActionEditorConfiguration
	{
	}
}
