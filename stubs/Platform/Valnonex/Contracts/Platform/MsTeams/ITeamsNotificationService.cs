// Stand-in for the application platform: the Microsoft Teams notification service (no module calls a member of it).
namespace Valnonex.Contracts.Platform.MsTeams
{
    public interface ITeamsNotificationService
    {
    }
}
