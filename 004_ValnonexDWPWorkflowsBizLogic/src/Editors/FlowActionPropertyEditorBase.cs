using System;
using System.Collections.Concurrent;
using Valnonex.DWP.Workflows.Contracts.Editors;
using Valnonex.DWP.Workflows.Contracts.Transformation.Placeholders;
using Newtonsoft.Json;
using WorkflowBuilder.Custom.Configurations.Editors;
using Valnonex.Common.Json;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Actions;
using Valnonex.DWP.Workflows.Contracts.Document;

namespace Valnonex.DWP.Workflows.BizLogic.Editors
{
	/// <summary>
	/// Base for all editors: holds each editor's name, the per-call context and the
	/// configuration parsed from JSON.
	/// </summary>
	public abstract class FlowActionPropertyEditorBase<T> : IFlowActionEditor
		where T : class, IFlowActionEditorConfiguration, new()
	{
		// Editors with the same configuration type share this base type and its statics, so each
		// editor's static constructor files its name under its own type.
		protected static readonly ConcurrentDictionary<Type, string> Names = new ConcurrentDictionary<Type, string>();

		string IFlowActionEditor.Name => Names[GetType()];

		protected FlowActionEditorContext Context { get; private set; }

		public IFlowActionEditor InitContext(FlowActionEditorContext context)
		{
			// Each call works on its own copy, so an editor instance shared by the container
			// keeps no caller's document.
			var editor = (FlowActionPropertyEditorBase<T>)MemberwiseClone();
			editor.Context = context;
			// Returns the copy so the factory can chain initialisation onto the lookup.
			return editor;
		}

		IFlowActionEditorConfiguration IFlowActionEditor.Configuration => Configuration;

		protected T Configuration { get; private set; }

		public void InitConfiguration(string json) => Configuration = GetConfiguration(json);

		protected virtual T GetConfiguration(string json) => json?.FromJson<T>();

		public abstract object GetDisplayValue(ValuePlaceholder valuePlaceholder,
											   FlowActionPropertyInfo actionProperty,
                                               FlowActionItemBase documentAction);
    }
}
