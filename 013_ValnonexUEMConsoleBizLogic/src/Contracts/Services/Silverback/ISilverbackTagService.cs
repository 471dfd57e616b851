/*
 * Declares reading, inserting, updating and deleting tags of the mobile device management server,
 * by a single string ID, by a list of IDs, or all at once.
 */
using System.Collections.Generic;
using Valnonex.UEMConsole.Domain.Models.Silverback;

namespace Valnonex.UEMConsole.Contracts.Services.Silverback
{
    /// <summary>
    /// Tags of the mobile device management server.
    /// </summary>
    public interface ISilverbackTagService
    {
        IEnumerable<SilverbackTagDomain> GetAll();

        SilverbackTagDomain Get(string id);

        IEnumerable<SilverbackTagDomain> Get(IEnumerable<string> ids);

        void Insert(SilverbackTagDomain item);

        void Update(SilverbackTagDomain item);

        void Delete(string id);
    }
}
