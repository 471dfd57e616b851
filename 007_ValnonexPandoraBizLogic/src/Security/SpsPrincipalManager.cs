/*
 * Sets the principal of the current thread, either from a given IPrincipal or by building an
 * SpsPrincipal for a user object id. The id-based path checks that the data engine is initialized,
 * then queries the user and role tables inside a resolved security context. It converts the role
 * ids to strings and calls the IPrincipal overload. Afterwards it refreshes the data engine's
 * security user cache for that user.
 */
using System;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using Valnonex.Common;
using Valnonex.Persistence.Contracts;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.Security;
using talnerex.SPS.DataLayer;
using talnerex.SPS.Security;

namespace Valnonex.Pandora.BizLogic.Security
{
    public class SpsPrincipalManager : IPrincipalManager
    {
        private readonly IDbProvider _dbProvider;
        private readonly Hosting.Contracts.IDependencyResolver _resolver;
        /// <summary>
        /// Table names for the user and role queries, assigned in the constructor.
        /// </summary>
        private readonly string UserTableName;
        private readonly string RoleTableName;

        public SpsPrincipalManager(IDbProvider dbProvider, Hosting.Contracts.IDependencyResolver resolver)
        {
            this._dbProvider = dbProvider;
            this._resolver = resolver;
            UserTableName = "SPSUserClassBase";
            RoleTableName = "SPSSecurityClassRole";
        }

        /// <summary>
        /// Liefert den aktuell gesetzten Principal zurück
        /// </summary>
        /// <returns></returns>
        public IPrincipal GetCurrentPrincipal()
        {
            return Thread.CurrentPrincipal;
        }

        /// <summary>
        /// Setzt den SPSIdentity und alle SPSRoles und zwar innerhalb dieses Threads
        /// </summary>
        /// <param name="principal"></param>
        public void SetPrincipal(IPrincipal principal)
        {
            // A null principal throws ArgumentNullException and leaves the current principal
            // unchanged.
            Thread.CurrentPrincipal = principal ?? throw new ArgumentNullException("principal");
        }

        /// <summary>
        /// Setzt den SPSIdentity und alle SPSRoles und zwar innerhalb dieses Threads anhand der BenuterObjectId
        /// </summary>
        /// <param name="userObjectId"></param>
        public void SetPrincipal(Guid userObjectId)
        {
            // An empty id is rejected before the data engine is touched.
            if (userObjectId == Guid.Empty)
            {
                throw new ArgumentException("userId");
            }

            var dataEngine = SPSDataEngine.Instance();
            if (!dataEngine.IsInitialized)
            {
                throw new InvalidOperationException("DataLayer is not initialized!");
            }

            UserInfo user = null;
            Guid[] roles = Array.Empty<Guid>();
            // The resolved context is disposed when the block ends, so it spans only the two
            // queries and not the principal assignment.
            using (_resolver.Get<IBizLogicSecurityContext>())
            {

                // Only the first matching row is used. An unparsable ID falls back to Guid.Empty
                // rather than failing.
                user = _dbProvider.GetData(UserTableName, "ID, LastName", $"[Expression-ObjectID] = '{userObjectId}'",
                        r => new UserInfo
                        {
                            Id = ConvertHelper.ParseGuid(r["ID"], Guid.Empty),
                            ObjectID = userObjectId,
                            LastName = ConvertHelper.ParseString(r["LastName"], string.Empty)
                        })
                    .FirstOrDefault();
                if (user == null)
                {
                    throw new ArgumentException($"User with object id '{userObjectId}' not found");
                }

                // Roles are those whose Members include the user's object id. A user with no roles
                // gets an empty role array.
                roles = _dbProvider.GetData(RoleTableName, "ID", $"Members.[Expression-ObjectId] = '{userObjectId}'",
                    r => ConvertHelper.ParseGuid(r["ID"], Guid.Empty));
            }

            var stringRoles = new string[roles.Length];
            for (int i = 0; i < roles.Length; i++)
            {
                stringRoles[i] = roles[i].ToString();
            }

            // The identity takes the user's last name, object id and id, with two further Guid
            // values left empty.
            SetPrincipal(new SpsPrincipal(new SpsIdentity(user.LastName, user.ObjectID, user.Id, Guid.Empty, Guid.Empty),
                stringRoles));

            // The cache refresh runs only after the new principal is in place.
            dataEngine.SecurityUserCacheRefresh(userObjectId);
        }
    }
}
