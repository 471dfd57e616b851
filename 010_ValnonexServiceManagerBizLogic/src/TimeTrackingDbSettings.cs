/*
 * Holds the time-tracking settings: a mode, role and user GUID lists, a text of supported activity
 * CI types, a threshold, and optional activity-type numbers for six ticket actions. An instance is
 * either built empty or filled from a ServiceDeskTimeTrackingConfigurationAttributes object, and
 * in both cases its two GUID lists are non-null.
 */
using talnerex.SPS.Utility.GlobalConfiguration;

namespace Valnonex.ServiceManager.BizLogic
{
	using System;

	public class TimeTrackingDbSettings
	{
		public int Mode { get; set; }

		public Guid[] EnabledForRoles { get; set; }

		public Guid[] DisabledForUsers { get; set; }

		public string SupportedActivityCiTypes { get; set; }

		public int TimeTrackingThreshold { get; set; }

		public int? ReadingTicketDetailsActivityType { get; set; }

		public int? IdentifyResolutionsActivityType { get; set; }

		public int? AssignTicketsActivityType { get; set; }

		public int? TicketsClosureActivityType { get; set; }

		public int? LogIncomingTicketsActivityType { get; set; }

		public int? CreatingTasksActivityType { get; set; }

		/// <summary>
		/// Both GUID lists start as empty arrays so readers can enumerate them without a null
		/// check; Mode and the threshold stay 0 and the six activity types stay null.
		/// </summary>
		public TimeTrackingDbSettings()
		{
			this.EnabledForRoles = Array.Empty<Guid>();
			this.DisabledForUsers = Array.Empty<Guid>();
		}

		public TimeTrackingDbSettings(ServiceDeskTimeTrackingConfigurationAttributes serviceDeskSettings)
		{
			this.Mode = serviceDeskSettings.Mode;
			// A null role or user list from the configuration becomes an empty array, which keeps
			// the parameterless constructor's non-null rule. The other values, null activity types
			// included, are assigned unchanged, and the argument must not be null because its
			// members are read directly.
			this.EnabledForRoles = serviceDeskSettings.EnabledForRoles ?? Array.Empty<Guid>();
			this.DisabledForUsers = serviceDeskSettings.DisabledForUsers ?? Array.Empty<Guid>();
			this.SupportedActivityCiTypes = serviceDeskSettings.SupportedActivityCiTypes;
			this.TimeTrackingThreshold = serviceDeskSettings.TimeTrackingThreshold;
			
			this.ReadingTicketDetailsActivityType = serviceDeskSettings.ReadingTicketDetailsActivityType;
			this.IdentifyResolutionsActivityType = serviceDeskSettings.IdentifyResolutionsActivityType;
			this.AssignTicketsActivityType = serviceDeskSettings.AssignTicketsActivityType;
			this.TicketsClosureActivityType = serviceDeskSettings.TicketsClosureActivityType;
			this.LogIncomingTicketsActivityType = serviceDeskSettings.LogIncomingTicketsActivityType;
			this.CreatingTasksActivityType = serviceDeskSettings.CreatingTasksActivityType;
		}
	}
}
