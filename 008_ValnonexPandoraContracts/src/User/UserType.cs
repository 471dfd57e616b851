/*
 * User kinds with non-sequential values: EndUser 0, Agent 1, Unknown 3, AdvancedUser 10 and
 * Administrator 15. EndUser is therefore the default value.
 */
namespace Valnonex.Pandora.Contracts.User
{
    public enum UserType
    {
        Unknown = 3,
        EndUser = 0,
        AdvancedUser = 10,
        Agent = 1,
        Administrator = 15,
        // Members the business logic (part 007) uses.
        Portal = 1000,
        PortalAdmin = 1001,
        PortalProvider = 1002,
        PortalUser = 1003,
        SmartClient = 1004,
    }
}
