namespace Valnonex.ServiceManager.BizLogic.Entities
{
    /// <summary>Values of the TaskType column of an activity: a task for one person or for a team.</summary>
    public enum TaskType
    {
        Single = 0,
        Team = 1
    }
}
