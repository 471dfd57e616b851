using Newtonsoft.Json.Linq;
using System;

namespace Valnonex.Pandora.Contracts
{
    /// <summary>
    /// Restricts the access to data objects by concurrently running processes
    /// </summary> 
    public interface IConcurrencyService
    {
        /// <summary>
        /// Notify the service that something is in progress
        /// </summary>
        /// <param name="processName">Name of the process</param>
        /// <param name="parameters">Parameters of the process</param>
        /// <param name="isEdited">True indicates that content editing is in progress</param>
        void Notify(string processName, JObject parameters, bool isEdited);

        /// <summary>
        /// Check if the element with the given is in use
        /// </summary>
        /// <param name="objectId">Object id</param>
        /// <param name="processNames">List of processes that blocked the object</param>
        /// <returns>true if the resource is in use and cannot be edited.</returns>
        bool CheckByProcesses(Guid objectId, out string[] processNames);
    }
}
