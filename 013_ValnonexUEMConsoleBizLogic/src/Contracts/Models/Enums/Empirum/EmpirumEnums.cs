using System.ComponentModel;

namespace Valnonex.UEMConsole.Contracts.Models.Enums.Empirum
{
    /// <summary>
    /// Actions of the Core Service PerformAction operation; the description is the action name sent.
    /// </summary>
    public enum EmpirumActionType
    {
        [Description("Activate")]
        Activate = 0,
        [Description("Deactivate")]
        Deactivate = 1
    }

    public enum EmpirumRolloutStartMode
    {
        RunNow = 0,
        ExecuteAt = 1
    }
}
