// Stand-in for the application platform: the Microsoft Teams notification helper; no Teams connection here.
namespace Valnonex.MsTeamsNotification.BizLogic.NotificationHelper
{
    public class TeamsNotificationHelper : ITeamsNotificationHelper
    {
    }
}
