// Stand-in for the application platform: a period an activity was paused (start and length in minutes).
using System;

namespace talnerex.SPS.Contracts.ServiceManager.DataContracts
{
    public class PausingPeriod
    {
        public PausingPeriod(DateTime pausedDate, int pausedMinutes)
        {
            PausedDate = pausedDate;
            PausedMinutes = pausedMinutes;
        }

        public DateTime PausedDate { get; }
        public int PausedMinutes { get; }
    }
}
