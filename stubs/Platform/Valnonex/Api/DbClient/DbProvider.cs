// Stand-in for the application platform: the data access the modules derive their providers from (the SQLite one, plus fragments).
using System;
using talnerex.SPS.DataLayer;
using Valnonex.Common;
using Valnonex.Hosting.Contracts;

namespace Valnonex.Api.DbClient
{
    public class DbProvider : Stubs.Data.SqliteDbProvider
    {
        public DbProvider(IDependencyResolver resolver)
        {
            Resolver = resolver;
        }

        protected IDependencyResolver Resolver { get; }

        /// <summary>A new fragment of the class with the ID, written by its Update.</summary>
        public IDbFragment CreateFragment(Guid classId, Guid fragmentId)
        {
            return new DbFragment(FragmentRequest.CreateFragment(classId, fragmentId));
        }

        /// <summary>The fragment of the class with the ID; throws when there is none.</summary>
        public IDbFragment GetSpsFragment(Guid classId, Guid fragmentId)
        {
            SPSFragment fragment = FragmentRequest.GetSPSFragment(classId, fragmentId);
            if (fragment.IsEmpty)
                throw new InvalidOperationException("Fragment " + fragmentId + " of class " + classId + " not found.");
            return new DbFragment(fragment);
        }
    }
}
