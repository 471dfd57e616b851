/*
 * Resolves an editor for a property's editor type and prepares it for one call. The action service
 * supplies a map from editor type to container name. The container's shared editor is then cloned
 * with the caller's context through InitContext. GetEditorWithConfiguration additionally loads the
 * property's JSON configuration into that copy.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Valnonex.DWP.Workflows.BizLogic.Extensions;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Actions;
using Valnonex.DWP.Workflows.Contracts.Editors;
using Valnonex.DWP.Workflows.Contracts.Services;

namespace  Valnonex.DWP.Workflows.BizLogic.Editors
{
	public class FlowActionEditorFactory : IFlowActionEditorFactory
	{
		private readonly IFlowActionEditorContainer _actionEditorContainer;
		private readonly IFlowActionService _flowActionService;

		public FlowActionEditorFactory(IFlowActionEditorContainer actionEditorContainer, IFlowActionService flowActionService)
		{
			_actionEditorContainer = actionEditorContainer;
			_flowActionService = flowActionService;
		}

		public IFlowActionEditor GetEditor(FlowActionPropertyEditorType editorType, FlowActionEditorContext context) => GetEditorInternal(editorType)?.InitContext(context);

		private IFlowActionEditor GetEditorInternal(FlowActionPropertyEditorType editorType)
		{
			var dictionary = _flowActionService.GetActionEditors();
			// A null or empty map, or a type missing from it, yields null rather than an
			// exception. A mapped but empty name falls back to the enum member's own name as the
			// container key.
			return dictionary != null && dictionary.Any() && dictionary.TryGetValue(editorType, out var key)
				? !key.IsNullOrEmpty() ? _actionEditorContainer.Get(key) : _actionEditorContainer.Get(editorType.ToString())
				: null;
		}

		public IFlowActionEditor GetEditorWithConfiguration(FlowActionPropertyInfo propertyInfo, FlowActionEditorContext context)
		{
			// A null lookup becomes NotSupportedException. Configuration is applied after the
			// context, so it lands on the per-call copy and not on the container's shared
			// instance.
			var editor = GetEditor(propertyInfo.Editor, context) ?? throw new NotSupportedException($"{propertyInfo.Editor} is not supported!");
            
            editor.InitConfiguration(propertyInfo.EditorConfig);
			return editor;

		}
	}
}
