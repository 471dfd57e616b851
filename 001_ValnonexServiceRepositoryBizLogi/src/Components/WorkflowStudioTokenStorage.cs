/*
 * Keeps access tokens in a named cache under random IDs, so a token can be passed along by ID and
 * read back later. AddToken stores a token under a SHA-256 hash of a fixed prefix plus a new GUID,
 * and returns the GUID. GetToken hashes the given ID the same way to find the entry. The single
 * shared instance creates its cache when the type is first used.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

using Valnonex.Common.Collections;
using Valnonex.Hosting.Contracts.DependencyResolver;

namespace Valnonex.ServiceRepository.BizLogic.Components
{
    class WorkflowStudioTokenStorage
    {
        private readonly ICollectionCache<string, string> _cacheAuthTokens;

        private WorkflowStudioTokenStorage()
        {
            const int timeOut = 120;

            var cacheProvider = ServiceLocator.Current.GetInstance<ICacheProvider>();
            _cacheAuthTokens = cacheProvider.Create<string, string>("WFAutTokens", timeOut);
        }

        public static WorkflowStudioTokenStorage Instance => _instance;

        public string AddToken(string token)
        {
            // Blank tokens aren't stored; the empty string returned here then serves as the token
            // ID.
            if (string.IsNullOrWhiteSpace(token))
            {
                return string.Empty;
            }

            // The returned ID is hashed with a fixed prefix to form the cache key; GetToken hashes
            // the ID it is given the same way.
            string originId = Guid.NewGuid().ToString("N");
            string key = GetKey(originId);

            _cacheAuthTokens.AddEntry(key, token);

            return originId;
        }

        public string GetToken(string key)
        {
            // A blank ID, or an ID with no cache entry, gives string.Empty.
            if (!string.IsNullOrWhiteSpace(key) && _cacheAuthTokens.TryGetEntry(GetKey(key), out string result))
            {
                return result;
            }

            return string.Empty;

        }

        private const string _wfStudioToken = "WFStudioAccessToken";

        private static string GetKey(string tokenId)
        {
            using (var sha256 = SHA256.Create())
            {
                var inputData = _wfStudioToken + tokenId;
                var bytes = Encoding.UTF8.GetBytes(inputData);
                // The key is always 64 uppercase hex characters, two for each of the 32 hash
                // bytes.
                return string.Join("", sha256.ComputeHash(bytes).Select(b => b.ToString("X2")));
            }
        }

        /// <summary>
        /// Initialized with the type, so the service locator must already provide ICacheProvider
        /// when the storage is first touched.
        /// </summary>
        private static readonly WorkflowStudioTokenStorage _instance = new WorkflowStudioTokenStorage();
    }
}
