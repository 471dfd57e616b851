using Valnonex.Pandora.Contracts.UserStorage;
using System;
using System.Collections.Generic;

namespace Valnonex.Pandora.Contracts
{
    /// <summary>
    /// Key value storage per user.
    /// </summary>
    public interface IUserStorageService
    {
        /// <summary>
        /// Retrieve storage values for current user with selected keys
        /// Double quote in keys or user id isn't allowed - raise exception
        /// </summary>
        /// <returns></returns>
        string GetData(string key);

        /// <summary>
        /// Reads several keys in one call.
        /// </summary>
        Dictionary<string, string> GetUserData(string[] keys);

        /// <summary>
        /// Add a new data entry for current user
        /// Double quote in keys or user id isn't allowed - raise exception
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        void SetData(string key, string value, Guid? userId = null);

        /// <summary>
        /// Batch storage saving
        /// </summary>
        /// <param name="data"></param>
        void SetData(IDictionary<string, string> data);

        /// <summary>
        /// Updates personalized view entry
        /// </summary>
        /// <param name="viewInfo">view info data.</param>
        void UpdateView(PersonalizedViewInfo viewInfo);

        /// <summary>
        /// Returns all entries for the key whose values match the pattern.
        /// </summary>
        UserStorageInfo[] GetAllEntries(string key, string valuePattern);
    }
}
