/*
 * Queues editor factories and builds the editors lazily, indexing each by its Name. Register only
 * adds a factory to the bag. Get works under a lock: the first time the name index is empty it
 * runs every queued factory, then it returns the editor stored under the requested name or throws
 * a not-found exception. The same instance goes to every caller, which is why editors clone
 * themselves in InitContext.
 */
using Valnonex.DWP.Workflows.Contracts.Exceptions.Descriptors;
using Valnonex.DWP.Workflows.Contracts.Editors;

using System;
using System.Collections.Concurrent;
using System.ComponentModel;

namespace  Valnonex.DWP.Workflows.BizLogic.Editors
{
	public class FlowActionEditorContainer : IFlowActionEditorContainer
	{
		private readonly ConcurrentDictionary<string, IFlowActionEditor> _editors = new ConcurrentDictionary<string, IFlowActionEditor>();
		private readonly ConcurrentBag<Func<IFlowActionEditor>> _editorsFactories = new ConcurrentBag<Func<IFlowActionEditor>>();
		private readonly object _lock = new object();

		public void Register(Func<IFlowActionEditor> designerFactory) => _editorsFactories.Add(designerFactory);

		public IFlowActionEditor Get(string name)
		{
			lock (_lock)
			{
				// The factories run only while the index is empty, so a factory registered after a
				// successful build is not run.
				if (_editors.IsEmpty)
					Register();

				if (_editors.TryGetValue(name, out var editor))
					return editor;

				throw new FlowActionEditorDescriptorNotFoundException(name);
			}
		}

		private void Register()
		{
			foreach (var factory in _editorsFactories)
			{
				IFlowActionEditor flowActionEditor;
				try
				{
					flowActionEditor = factory();
				}
				catch (Exception ex)
				{
					throw new FlowActionEditorDescriptorRegisterException("Descriptor registration factory call failed.", ex);
				}

				// Two editors reporting the same Name stop the build with a registration
				// exception.
				if (!_editors.TryAdd(flowActionEditor.Name, flowActionEditor))
					throw new FlowActionEditorDescriptorRegisterException(flowActionEditor, $"Editor with '{flowActionEditor.Name}' name already registered.");
			}
		}
	}
}
