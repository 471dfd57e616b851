// Stand-in for the application platform: the legacy licence-management engine: the record of the engine steps run (the engine's work itself is not here).
using System.Collections.Generic;

namespace talnerex.LicenseManager.BizLogic
{
    /// <summary>Each legacy engine step appends its name here and writes it to the log, so a run can be followed.</summary>
    public static class EngineCalls
    {
        private static readonly List<string> Steps = new List<string>();

        public static void Record(string step)
        {
            lock (Steps) Steps.Add(step);
            LogHelper.LogInfo("Legacy engine step: " + step);
        }

        public static string[] Snapshot()
        {
            lock (Steps) return Steps.ToArray();
        }

        public static void Clear()
        {
            lock (Steps) Steps.Clear();
        }
    }
}
