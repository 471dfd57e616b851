// Stand-in for the application platform: the kinds of work time tracking records.
namespace talnerex.SPS.Contracts.ServiceManager.DataContracts
{
    public enum ActivityTypeList
    {
        Others = 0,
        ReadingTicketDetails = 1,
        IdentifyResolutions = 2,
        AssignTickets = 3,
        TicketsClosure = 4,
        LogIncomingTickets = 5,
        CreatingTasks = 6
    }
}
