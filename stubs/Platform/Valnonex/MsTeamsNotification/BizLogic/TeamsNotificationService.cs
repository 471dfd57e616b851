// Stand-in for the application platform: the Microsoft Teams notification service; no Teams connection here.
using Valnonex.Contracts.Platform.MsTeams;

namespace Valnonex.MsTeamsNotification.BizLogic
{
    public class TeamsNotificationService : ITeamsNotificationService
    {
    }
}
