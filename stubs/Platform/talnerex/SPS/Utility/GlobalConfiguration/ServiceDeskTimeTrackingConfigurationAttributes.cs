// Stand-in for the application platform: time tracking settings of the service desk (values from Stubs.StubSettings, keys TimeTracking.*).
using System;
using System.Linq;

namespace talnerex.SPS.Utility.GlobalConfiguration
{
    public class ServiceDeskTimeTrackingConfigurationAttributes : ConfigurationSection
    {
        public int Mode { get; private set; }
        public Guid[] EnabledForRoles { get; private set; }
        public Guid[] DisabledForUsers { get; private set; }
        public string SupportedActivityCiTypes { get; private set; }
        public int TimeTrackingThreshold { get; private set; }
        public int? ReadingTicketDetailsActivityType { get; private set; }
        public int? IdentifyResolutionsActivityType { get; private set; }
        public int? AssignTicketsActivityType { get; private set; }
        public int? TicketsClosureActivityType { get; private set; }
        public int? LogIncomingTicketsActivityType { get; private set; }
        public int? CreatingTasksActivityType { get; private set; }

        public override void Reload()
        {
            Mode = Number("TimeTracking.Mode");
            EnabledForRoles = Ids("TimeTracking.EnabledForRoles");
            DisabledForUsers = Ids("TimeTracking.DisabledForUsers");
            SupportedActivityCiTypes = Text("TimeTracking.SupportedActivityCiTypes");
            TimeTrackingThreshold = Number("TimeTracking.Threshold");
            ReadingTicketDetailsActivityType = Optional("TimeTracking.ReadingTicketDetailsActivityType");
            IdentifyResolutionsActivityType = Optional("TimeTracking.IdentifyResolutionsActivityType");
            AssignTicketsActivityType = Optional("TimeTracking.AssignTicketsActivityType");
            TicketsClosureActivityType = Optional("TimeTracking.TicketsClosureActivityType");
            LogIncomingTicketsActivityType = Optional("TimeTracking.LogIncomingTicketsActivityType");
            CreatingTasksActivityType = Optional("TimeTracking.CreatingTasksActivityType");
        }

        private static int? Optional(string key) => Text(key) == null ? (int?)null : Number(key);

        private static Guid[] Ids(string key) =>
            (Text(key) ?? "").Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries).Select(s => Guid.Parse(s.Trim())).ToArray();
    }
}
