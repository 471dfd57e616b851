// Stand-in for the application platform: activities to pause until a reminder date.
using System;

namespace talnerex.SPS.Contracts.ServiceManager.DataContracts
{
    public class PauseTicketsInfo
    {
        public Guid[] TypeIds { get; set; }
        public Guid[] ObjectIds { get; set; }
        public string Comments { get; set; }
        public string CommentsHtml { get; set; }
        public bool NotEscalateWhilePaused { get; set; }
        public int Reason { get; set; }
        public DateTime ReminderDate { get; set; }
    }
}
