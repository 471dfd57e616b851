// Stand-in for the application platform: receives the progress of a long job.
using System;

namespace talnerex.SPS.Utility.Progress
{
    public class ProgressInfo
    {
        /// <summary>Percent done, as last set.</summary>
        public int Percent { get; private set; }

        /// <summary>The item being worked on, as last sent.</summary>
        public string Current { get; private set; }

        /// <summary>Raised on every change of <see cref="Percent"/> or <see cref="Current"/>.</summary>
        public event EventHandler Changed;

        public void SetProgress(int percent)
        {
            Percent = percent;
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public void SendCurrent(string current)
        {
            Current = current;
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }
}
