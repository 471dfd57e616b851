/*
 * Defines the distribution command flags and whether users may postpone a distribution.
 */
using System;

namespace Valnonex.UEMConsole.Domain.Models.Empirum.AssignmentGroups.Enums
{
    /// <summary>
    /// Flags, so commands combine: Collect | Uninstall is 5, and None (0) means no command.
    /// </summary>
    [Flags]
    public enum DistributionCommandDomain
    {
        None = 0,
        Collect = 1,
        LocalInstall = 2,
        Uninstall = 4
    }

    public enum UEMAssignmentGroupPostponeOptionDomain
    {
        Disabled = 0,
        Enabled = 1
    }
}
