/*
 * Keeps per-user string values in PDRUserStorage, one row per user and key, through parameterized
 * queries on the injected provider. Reads run one query per key for the current profile's user.
 * Writes look for an existing row first, then update it or insert a new one. UpdateView builds on
 * GetData and SetData to keep a JSON array of views under a single key. GetAllEntries searches
 * that table across all users.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.UserStorage;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.BizLogic
{
    /// <summary>Per-user key/value settings, stored in PDRUserStorage (one row per user and key).</summary>
    public class UserStorageService : IUserStorageService
    {
        /// <summary>
        /// Storage key under which UpdateView keeps the JSON array of personalized views.
        /// </summary>
        private const string ViewsKey = "PersonalizedViews";

        /// <summary>
        /// Supplies the UserId for every read and for writes that pass no explicit user.
        /// </summary>
        private readonly IPandoraUserProfile _userProfile;
        private readonly IDbProvider _dbProvider;

        public UserStorageService(IPandoraUserProfile userProfile, IDbProvider dbProvider)
        {
            _userProfile = userProfile;
            _dbProvider = dbProvider;
        }

        /// <summary>
        /// Returns null both when no row exists and when the stored Value is a database null,
        /// because GetUserData leaves such keys out.
        /// </summary>
        public string GetData(string key) => GetUserData(new[] { key }).TryGetValue(key, out string value) ? value : null;

        public Dictionary<string, string> GetUserData(string[] keys)
        {
            // Keys that differ only in case share one entry: for keys ["a", "A"] two queries run
            // and the second result overwrites the first.
            var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            // A null keys array yields an empty dictionary; otherwise one query runs per key.
            foreach (string key in keys ?? new string[0])
            {
                DataTable table = _dbProvider.ExecuteQuery("SELECT Value FROM PDRUserStorage WHERE UserId = @user AND [Key] = @key",
                    ("@user", _userProfile.UserId), ("@key", key));
                // Only the first row is read; a missing row or a null Value leaves the key absent
                // rather than mapped to null.
                if (table.Rows.Count > 0 && !(table.Rows[0][0] is DBNull)) result[key] = (string)table.Rows[0][0];
            }

            return result;
        }

        public void SetData(string key, string value, Guid? userId = null)
        {
            // An explicit userId writes another user's entry; without it the current profile's
            // user is used.
            Guid user = userId ?? _userProfile.UserId;
            DataTable existing = _dbProvider.ExecuteQuery("SELECT ID FROM PDRUserStorage WHERE UserId = @user AND [Key] = @key", ("@user", user), ("@key", key));
            // Updates the matching row if one is found; otherwise inserts a row with a fresh Guid
            // as its ID.
            if (existing.Rows.Count > 0)
                _dbProvider.ExecuteQuery("UPDATE PDRUserStorage SET Value = @value WHERE UserId = @user AND [Key] = @key", ("@value", value), ("@user", user), ("@key", key));
            else
                _dbProvider.ExecuteQuery("INSERT INTO PDRUserStorage (ID, UserId, [Key], Value) VALUES (@id, @user, @key, @value)",
                    ("@id", Guid.NewGuid()), ("@user", user), ("@key", key), ("@value", value));
        }

        public void SetData(IDictionary<string, string> data)
        {
            // A null dictionary does nothing; every entry is written for the current user, each
            // with its own lookup and write.
            foreach (KeyValuePair<string, string> entry in data ?? new Dictionary<string, string>())
                SetData(entry.Key, entry.Value);
        }

        /// <summary>Stores the view in the user's list of personalized views, replacing the one with the same id.</summary>
        public void UpdateView(PersonalizedViewInfo viewInfo)
        {
            string json = GetData(ViewsKey);
            // A missing or empty stored value starts a new array; JArray.Parse throws if the
            // stored text is not a JSON array.
            var views = string.IsNullOrEmpty(json) ? new JArray() : JArray.Parse(json);
            // ToList copies the matches before removal, because removing from the array while
            // enumerating it live would break the enumeration; every entry with the same Id is
            // removed.
            foreach (JToken old in views.Where(v => (Guid?)v["Id"] == viewInfo.Id).ToList())
                old.Remove();
            // The new or replaced view is appended, so an updated view moves to the end of the
            // list.
            views.Add(JObject.FromObject(viewInfo));
            SetData(ViewsKey, views.ToString(Formatting.None));
        }

        /// <summary>The entries of every user under a key whose value contains the pattern.</summary>
        public UserStorageInfo[] GetAllEntries(string key, string valuePattern)
        {
            // The pattern is wrapped in % for a contains match, and LIKE wildcards inside
            // valuePattern still apply; a null valuePattern gives "%%", which matches every
            // non-null Value.
            DataTable table = _dbProvider.ExecuteQuery("SELECT ID, UserId, [Key], Value FROM PDRUserStorage WHERE [Key] = @key AND Value LIKE @pattern",
                ("@key", key), ("@pattern", "%" + valuePattern + "%"));
            // Value uses "as string", so a null column becomes null, while Key is cast directly.
            return table.Rows.Cast<DataRow>().Select(r => new UserStorageInfo
            {
                Id = Stubs.Data.ValueConvert.To<Guid>(r["ID"]),
                UserId = Stubs.Data.ValueConvert.To<Guid>(r["UserId"]),
                Key = (string)r["Key"],
                Value = r["Value"] as string
            }).ToArray();
        }
    }
}
