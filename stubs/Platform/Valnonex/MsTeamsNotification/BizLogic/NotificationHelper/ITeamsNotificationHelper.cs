// Stand-in for the application platform: the Microsoft Teams notification helper (no module calls a member of it).
namespace Valnonex.MsTeamsNotification.BizLogic.NotificationHelper
{
    public interface ITeamsNotificationHelper
    {
    }
}
