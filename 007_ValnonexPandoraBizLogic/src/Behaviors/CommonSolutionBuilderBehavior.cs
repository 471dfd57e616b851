using System;
using System.Data;
using System.Linq;
using Valnonex.Common;
using Valnonex.Hosting.Contracts;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.ConfigurationProject;
using Valnonex.Persistence;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.BizLogic.Behaviors
{
    using System.Collections.Generic;
    using Valnonex.Common.Contracts.ObjectModel;

    /// <summary>
    /// The solution builder business behavior for entities.
    /// </summary>
    /// <typeparam name="TRecord">The type of the record.</typeparam>
    public class CommonSolutionBuilderBehavior<TRecord> : GenericEntityBehavior<TRecord>
        where TRecord : DbRecord
    {
        /// <summary>
        /// Gets the dependency resolver.
        /// </summary>
        /// <value>The dependency resolver.</value>
        protected IDependencyResolver DependencyResolver { get; }

        /// <summary>
        /// Checks whether the current user is granted to change the profile.
        /// </summary>
        /// <param name="user">The user.</param>
        /// <param name="dbRecord">The database record.</param>
        /// <returns><see langword="true"/> if the user is allowed; otherwise <see langword="false"/>.</returns>
        protected virtual bool SecurityAccessed(IPandoraUserProfile user, TRecord dbRecord)
        {
            // Default rule: changes are allowed only in customization mode; derived behaviours may
            // narrow it per record.
            return user.IsCustomizationMode;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CommonSolutionBuilderBehavior{TRecord}"/> class.
        /// </summary>
        /// <param name="dependencyResolver">The dependency resolver.</param>
        protected CommonSolutionBuilderBehavior(IDependencyResolver dependencyResolver)
        {
            // Fails fast on a null resolver so derived behaviours can use DependencyResolver
            // without checks.
            this.DependencyResolver = Guard.NullArgument(dependencyResolver, nameof(dependencyResolver));
        }

        /// <summary>
        /// Called when the item is being created.
        /// </summary>
        /// <param name="dbRecord">The item being created.</param>
        /// <param name="context">The behavior action context.</param>
        public override void OnAdding(TRecord dbRecord, BehaviorActionContext context)
        {
            base.OnAdding(dbRecord, context);
            var observerFabric = this.DependencyResolver.Get<ISolutionBuilderChangeObserverFabric>();
            // Observers get (new, old) pairs: an add passes a null old value.
            observerFabric.ForEach(
                o => o.UpdateData(dbRecord, null));
        }

        /// <summary>
        /// Called when the item is being removed.
        /// </summary>
        /// <param name="dbRecord">The item being removed.</param>
        /// <param name="context">The behavior action context.</param>
        public override void OnRemoving(TRecord dbRecord, BehaviorActionContext context)
        {
            base.OnRemoving(dbRecord, context);
            var observerFabric = this.DependencyResolver.Get<ISolutionBuilderChangeObserverFabric>();
            // A removal passes a null new value with the record being removed as the old one.
            observerFabric.ForEach(o => o.UpdateData(null, dbRecord));
        }

        /// <summary>
        /// Called when the item is being updated.
        /// </summary>
        /// <param name="dbRecord">The item being saved.</param>
        /// <param name="context">The behavior action context.</param>
        public override void OnModifing(TRecord dbRecord, BehaviorActionContext context)
        {
            base.OnModifing(dbRecord, context);
            var observerFabric = this.DependencyResolver.Get<ISolutionBuilderChangeObserverFabric>();
            // An edit passes the new record together with the old value from the context.
            observerFabric.ForEach(
                o => o.UpdateData(dbRecord, context.OldValue));
        }

        /// <summary>
        /// Updates the referencing entity table.
        /// </summary>
        /// <param name="typeName">Name of the type.</param>
        /// <param name="fragmentName">Name of the fragment.</param>
        /// <param name="data">The data.</param>
        /// <param name="where">The where.</param>
        protected void UpdateReferencingEntityTable(
            string typeName,
            string fragmentName,
            IReadOnlyDictionary<string, object> data,
            string where)
        {
            var dbProvider = this.DependencyResolver.Get<IDbProvider>();
            var observerFabric = this.DependencyResolver.Get<ISolutionBuilderChangeObserverFabric>();
            // Row ids and their owning object ids are read before the update so observers can be
            // told about each changed row afterwards.
            Tuple<Guid, Guid>[] ids = dbProvider.GetUnsecureData(
                fragmentName,
                "ID, [Expression-ObjectID]",
                where,
                dr => Tuple.Create(dr.Field<Guid>("ID"), dr.Field<Guid>("Expression-ObjectID")));
            // Each dictionary key is used both as a column name and as the alias of its value, so
            // keys must be plain column names.
            var columns = data.Keys.ToArray();
            string cols = string.Join(", ", columns);
            // Values become literals, e.g. {"Name": "A", "Count": 3} gives "'A' AS Name, 3 AS
            // Count".
            string vals = string.Join(", ", data.Select(kv => AsString(kv.Value) + " AS " + kv.Key));
            dbProvider.Update(
                fragmentName, 
                cols, 
                vals, 
                AsqlHelper.BuildInCondition("ID", Array.ConvertAll(ids, t => t.Item1)));
            // Each observer is told once per updated row, with the changed column names.
            foreach (var idTuple in ids)
            {
                observerFabric.ForEach(
                    o => o.UpdateFragment(idTuple.Item2, typeName, idTuple.Item1, fragmentName, false, columns));
            }
        }

        /// <summary>
        /// Turns a value into a query literal: strings and unknown types are quoted through
        /// PrepareString, Guids in "D" format, ints bare, and null as NULL.
        /// </summary>
        internal static string AsString(object value)
        {
            switch (value)
            {
                case string s:
                    return "'" + AsqlHelper.PrepareString(s) + "'";
                case Guid g:
                    return string.Format("'{0:D}'", g);
                case int i:
                    return i.ToString("D");
                case DateTime d:
                    return AsqlHelper.PrepareDateTime(d, true);
                case null:
                    return "NULL";
                default:
                    return "'" + AsqlHelper.PrepareString(value.ToString()) + "'";
            }
        }
    }
}
