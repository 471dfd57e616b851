namespace Valnonex.ServiceManager.BizLogic.Entities
{
    using Valnonex.Persistence.Contracts;

    /// <summary>
    /// Record for Task type
    /// </summary>
    public class TaskRecord : ActivityBaseRecord
    {
    }
}
