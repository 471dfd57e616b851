using System;
using Valnonex.Contracts.Common.Security;

namespace Valnonex.Pandora.Contracts
{
    /// <summary>
    /// Use to get a list of applications
    /// </summary>
    public interface IApplicationService
    {
        /// <summary>
        /// Gets a list of application items
        /// </summary>
        /// <returns>Array of application objects with relevant information set</returns>
        ApplicationItem[] Get();

        /// <summary>
        /// Gets the application for a specific id
        /// </summary>
        /// <param name="id">Id of the application</param>
        /// <returns>ApplicationItem object</returns>
        ApplicationItem Get(Guid id);

        /// <summary>
        /// Gets a list of ids of the available applications
        /// </summary>
        /// <param name="user">Filter application items by the specified user permissions</param>
        /// <param name="filter">Additional filter query by application id. If null return all application.</param>
        /// <returns>Array of application ids</returns>
        Guid[] GetIds(IUserOwnership user = null, Func<Guid, bool> filter = null);

        /// <summary>
        /// Clears the application cache
        /// </summary>
        void ClearCache();
    }
}
