using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using talnerex.SPS.DataLayer;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence
{
    /// <summary>Shared helpers of the module's repositories over the platform data layer.</summary>
    public abstract class RepositoryBase
    {
        protected RepositoryBase(IDbProvider dbProvider)
        {
            DbProvider = dbProvider;
        }

        protected IDbProvider DbProvider { get; }

        /// <summary>Runs SQL with @-parameters.</summary>
        protected DataTable Sql(string sql, params (string Name, object Value)[] parameters) => DbProvider.ExecuteQuery(sql, parameters);

        /// <summary>The name of the object type an object belongs to (null when no type table holds it).</summary>
        protected string GetObjectTypeName(Guid objectId) =>
            SPSDataEngineSchemaReader.ObjectTypes
                .Select(t => t.Name)
                .FirstOrDefault(t => Sql($"SELECT COUNT(1) FROM [{t}] WHERE ID = @id", ("@id", objectId)).Rows[0][0] is var n && Convert.ToInt32(n) > 0);

        protected static Guid[] ParseIds(object value) =>
            value is string s
                ? s.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(Guid.Parse).ToArray()
                : Array.Empty<Guid>();

        protected static string JoinIds(IEnumerable<Guid> ids) => string.Join(",", (ids ?? Enumerable.Empty<Guid>()).Select(i => i.ToString("D")));
    }
}
