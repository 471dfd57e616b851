/*
 * Reads, updates and deletes fragment rows of any class identified by class id, and creates new
 * fragments that belong to no object. Class ids become names through the schema reader. An unknown
 * id throws ArgumentException in every method except Update, which passes the id on as it is.
 * Reads share Options, which turns a filter, paging values and a flat order list into query
 * options.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using talnerex.SPS.DataLayer;
using Valnonex.Pandora.Persistence.Contracts.Generic;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence
{
    /// <summary>Fragments of any class through the platform data layer (a new fragment belongs to no object until its row says so).</summary>
    public class GenericFragmentRepository : IGenericFragmentRepository
    {
        private readonly IDbProvider _dbProvider;

        public GenericFragmentRepository(IDbProvider dbProvider)
        {
            _dbProvider = dbProvider;
        }

        public DbFragment GetNewFragment(Guid classId, Guid fragmentId)
        {
            string className = ClassName(classId);
            // The fragment wraps a new data-engine object whose type and object ids are
            // Guid.Empty; only its ID column is set, to fragmentId.
            var fragment = new DbFragment(className) { Adapter = new FragmentAdapter(new SPSObject(Guid.Empty, Guid.Empty, true), className) };
            fragment.Adapter.SetValue("ID", fragmentId);
            return fragment;
        }

        public DataRow GetDataRowFromDbFragment(DbFragment fragment) => fragment.Adapter.Source;

        public DataRow[] Get(Guid classId, string filter) => Get(classId, filter, null, 0, 0, null);

        /// <summary>
        /// A blank column list is passed as null, and skip and take go to Skip and Top unchanged.
        /// </summary>
        public DataRow[] Get(Guid classId, string filter, string columns, int skip, int take, string[] order = null) =>
            _dbProvider.GetData(ClassName(classId), string.IsNullOrWhiteSpace(columns) ? null : columns, Options(filter, skip, take, order)).Rows.Cast<DataRow>().ToArray();

        public DataSet GetIncludeTranslations(Guid classId, string filter, string columns, int skip, int take, string[] order)
        {
            string className = ClassName(classId);
            DataTable main = _dbProvider.GetData(className, string.IsNullOrWhiteSpace(columns) ? null : columns, Options(filter, skip, take, order));
            main.TableName = className;
            var set = new DataSet();
            set.Tables.Add(main);
            // Translations are added only when the class has a -CI table and the main result has
            // an ID column. They form a second table named class-CI, holding rows whose Owner is
            // one of the read IDs.
            if (Stubs.Data.SqlDb.TableExists(className + "-CI") && main.Columns.Contains("ID"))
            {
                DataTable localizations = _dbProvider.GetData(className + "-CI", null,
                    Valnonex.Common.AsqlHelper.BuildInCondition("Owner", main.Rows.Cast<DataRow>().Select(r => r["ID"]).ToArray()));
                localizations.TableName = className + "-CI";
                set.Tables.Add(localizations);
            }
            return set;
        }

        public void Update(Guid classId, string attributes, string values, string filter) => _dbProvider.Update(classId, attributes, values, filter);

        public void Delete(Guid classId, string filter) => _dbProvider.Delete(ClassName(classId), filter);

        private static string ClassName(Guid classId) =>
            SPSDataEngineSchemaReader.ClassGetNameFromID(classId) ?? throw new ArgumentException("Unknown class " + classId, nameof(classId));

        /// <summary>
        /// order is a flat list of column and direction pairs; any direction other than "desc"
        /// (case ignored), or a missing one, means ascending. For example, ["Name", "desc", "Date"]
        /// gives Name descending, then Date ascending. A null order gives no OrderBy.
        /// </summary>
        private static QueryOptions Options(string filter, int skip, int take, string[] order) => new QueryOptions
        {
            WhereExpression = filter,
            Skip = skip,
            Top = take,
            OrderBy = order == null
                ? null
                : Enumerable.Range(0, (order.Length + 1) / 2).Select(i => new Order
                {
                    Column = order[2 * i],
                    Type = 2 * i + 1 < order.Length && order[2 * i + 1].Equals("desc", StringComparison.OrdinalIgnoreCase) ? OrderType.Descending : OrderType.Ascending,
                }).ToArray(),
        };
    }
}
