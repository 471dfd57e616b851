/*
 * Holds the distribution server's domain data: the rollout schedule, a computer, the connection
 * settings and the web console options. Every SchedulerDomain constructor chains to the
 * parameterless one. As a result, any bound that is not given keeps its default of starting at
 * once or never ending.
 */
using System;
using Valnonex.UEMConsole.Domain.Models.Enums;

namespace Valnonex.UEMConsole.Domain.Models.Empirum
{
    /// <summary>
    /// When a distribution runs, in UTC. Without bounds it starts at once and never ends.
    /// </summary>
    public class SchedulerDomain
    {
        public SchedulerDomain()
        {
            RolloutStartMode = UEMAssignmentGroupRolloutStartmodeDomain.Immediately;
            RolloutEndMode = UEMAssignmentGroupRolloutEndmodeDomain.Indefinitely;
        }

        /// <summary>
        /// Sets only the start; the end stays Indefinitely, with no end value.
        /// </summary>
        public SchedulerDomain(UEMAssignmentGroupRolloutStartmodeDomain startMode, DateTime startUtc) : this()
        {
            RolloutStartMode = startMode;
            RolloutStartValueUTC = startUtc;
        }

        /// <summary>
        /// Sets only the end; the start stays Immediately, with RolloutStartValueUTC null.
        /// </summary>
        public SchedulerDomain(UEMAssignmentGroupRolloutEndmodeDomain endMode, DateTime endUtc) : this()
        {
            RolloutEndMode = endMode;
            RolloutEndValueUTC = endUtc;
        }

        /// <summary>
        /// Chains through the start constructor, which chains to the parameterless one, and then
        /// sets the end. For example, (DateTime, s, DateTime, e) yields stored start mode 2 and end
        /// mode 1 with both values set.
        /// </summary>
        public SchedulerDomain(UEMAssignmentGroupRolloutStartmodeDomain startMode, DateTime startUtc, UEMAssignmentGroupRolloutEndmodeDomain endMode, DateTime endUtc)
            : this(startMode, startUtc)
        {
            RolloutEndMode = endMode;
            RolloutEndValueUTC = endUtc;
        }

        public UEMAssignmentGroupRolloutStartmodeDomain RolloutStartMode { get; set; }

        /// <summary>
        /// Nullable: it stays null while the mode is Immediately, unless a caller sets it.
        /// </summary>
        public DateTime? RolloutStartValueUTC { get; set; }

        public UEMAssignmentGroupRolloutEndmodeDomain RolloutEndMode { get; set; }

        public DateTime? RolloutEndValueUTC { get; set; }
    }

    /// <summary>
    /// A computer as the distribution server knows it.
    /// </summary>
    public class EmpirumDeviceDomain
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Domain { get; set; }
        public string MACAddress { get; set; }
        public bool IsDomain { get; set; }
    }

    public class EmpirumSettingsDomain
    {
        public string IP { get; set; }
        /// <summary>
        /// EmpirumEndpointPathes.Create adds ":port" to the Core Service address only when Port has
        /// a value.
        /// </summary>
        public int? Port { get; set; }
        /// <summary>
        /// A blank or white-space Protocol means http; otherwise the value is trimmed and
        /// lower-cased, so " HTTPS " becomes "https".
        /// </summary>
        public string Protocol { get; set; }
        public string UserName { get; set; }
        public string UserPassword { get; set; }
        public bool EmpirumServerDST { get; set; }
        public string EmpirumServerTimeZoneId { get; set; }
        public decimal EmpirumServerTimeZoneTimeShift { get; set; }
        public int EmpirumServerTimeZone { get; set; }
    }

    public class EmpirumWebConsoleOptionsDomain
    {
        public string Domain { get; set; }
        public string Location { get; set; }
        public string Password { get; set; }
        /// <summary>
        /// Nullable, so "unset" is distinct from Plain (0).
        /// </summary>
        public UEMEwcPasswordStyleDomain? PasswordStyle { get; set; }
        public string PathToEwc { get; set; }
        public string Protocol { get; set; }
        public string Username { get; set; }
    }
}
