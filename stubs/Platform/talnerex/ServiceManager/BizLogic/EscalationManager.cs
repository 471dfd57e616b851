// Stand-in for the application platform: the service manager's escalation calendar.
namespace talnerex.ServiceManager.BizLogic
{
    public partial class EscalationManager
    {
        /// <summary>A working period of a day, in minutes after midnight.</summary>
        public class WorkingPeriod
        {
            public int StartTime { get; set; }
            public int EndTime { get; set; }
        }
    }
}
