/*
 * Describes actions offered to users: ActionInfo holds the shared display, routing, widget and
 * service-operation settings, EntityActionInfo adds filters by entity type, state, group, script
 * and UI zone, and ActionWidgetInfo describes the widget an action opens. ActionsContext
 * subclasses identify the context an action set belongs to through a fixed key.
 */
using System;
using Valnonex.Contracts.Common;
using Valnonex.Pandora.Contracts.Action;
using Valnonex.Pandora.Contracts.Licensing;
using Valnonex.Services.Description.Contracts;

namespace Valnonex.Pandora.Contracts
{
	public class ActionInfo: ILicensedItem
	{
		public Guid Id { get; set; }

		public string Title { get; set; }

		public string Icon { get; set; }
      
		public string Name { get; set; }

		public string Description { get; set; }

		public string ImplementationType { get; set; }

		public string Url { get; set; }

		public int? Position { get; set; }

		public string Controller { get; set; }

		public bool ReloadPageOnSuccess { get; set; }

		public string ControllerParams { get; set; }

		public ActionWidgetInfo Widget { get; set; }

		public ActionServiceOperationInfo ServiceOperation { get; set; }

		public Guid AIFunctionId { get; set; }

		public ActionDeviceVisibility DeviceVisibility { get; set; }

		public string Applications { get; set; }

		/// <summary>
		/// Implemented explicitly, so the flag is reachable only through an ILicensedItem reference
		/// and is not a public member of ActionInfo.
		/// </summary>
		bool ILicensedItem.SkipLicenseChecking { get; set; }
    }
	public abstract class ActionsContext
	{
		public abstract string ContextKey { get;}
	}

	public class ActionWidgetInfo
	{
		public Guid Id { get; set; }

		public string Controller { get; set; }

		public string Url { get; set; }

		public WidgetTargetWindow TargetWindow { get; set; }

		public ContentWidgetType Type { get; set; }
	}

	public class EntityActionInfo : ActionInfo
	{
		public string[] Types { get; set; }

		public int[] States { get; set; }

		public ActionFilterType StatesFilter { get; set; }

		public int? Group { get; set; }

		public string ScriptFilter { get; set; }

		public ActionFilterType TypeFilter { get; set; }

		public bool IsService { get; set; }

		public ActionObjectContextType ObjectContextType { get; set; }

		public ActionUIZone[] UIZones { get; set; }

		public ActionPurpose? Purpose { get; set; }
	}

	public class EntityActionsContext : ActionsContext
	{
		public string[] Types { get; set; }

		public override string ContextKey
		{
			// A constant key, so every EntityActionsContext reports the same context whatever its
			// Types hold.
			get { return "Entity"; }
		}
	}
}
