using System.Collections.Generic;

namespace Valnonex.Pandora.Contracts
{
    /// <summary>
    /// Permissions for ticket types in MSTeams.
    /// </summary>
    public interface IUserInfoService
    {
        /// <summary>
        /// Gets the MSTeams allowed ticket type by permissions.
        /// </summary>
        List<EntityOperationPermissions> GetMSTeamsAllowedTicketTypePermissions(string types);
    }
}
