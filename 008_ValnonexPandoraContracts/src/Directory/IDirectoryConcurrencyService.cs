using System;
using Newtonsoft.Json.Linq;

namespace Valnonex.Pandora.Contracts
{
    /// <summary>
    /// Tells whether a directory object is already being worked on by a running process.
    /// </summary>
    public interface IDirectoryConcurrencyService : IProcessConcurrencyService
    {
        bool CheckByProcess(Guid typeId, Guid objectId, JObject parameters);

        bool CheckInProcess(Guid typeId, Guid objectId);
    }
}
