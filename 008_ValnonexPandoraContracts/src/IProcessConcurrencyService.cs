/*
 * Identifies a running process and checks objects of a type against it, optionally with JSON
 * parameters.
 */
using Newtonsoft.Json.Linq;
using System;

namespace Valnonex.Pandora.Contracts
{
    public interface IProcessConcurrencyService
    {
        Guid ProcessId { get; }

        string ProcessName { get; }

        bool CheckByProcess(Guid typeId, Guid objectId, JObject parameters);

        bool CheckInProcess(Guid typeId, Guid objectId);
    }
}
