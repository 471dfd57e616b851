using System;
using System.Collections.Generic;
using System.Data.Common;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.DataQuery;
using Valnonex.Pandora.Contracts.Internationalization;

namespace Valnonex.Pandora.Persistence.Contracts
{
    /// <summary>Stored data queries (PDRDataQueryType) and the SQL data queries run against the database.</summary>
    public interface IDataQueryRepository
    {
        /// <summary>Suffix of the extra column a query gets for sorting a column by another value.</summary>
        string OrderColumnSuffix { get; }

        /// <summary>Suffix of the extra column a query gets for the id of a relation column.</summary>
        string RelationColumnSuffix { get; }

        DataQueryRecord Get(Guid dataQueryId);

        string GetClassNameById(Guid dataQueryId);

        Guid GetDataQueryIdByColumnId(Guid columnId);

        Guid GetDataQueryIdByName(string name);

        List<Guid> GetDataQueryIdsForClass(string className);

        DataQueryRecord Create(string name, string dataDefinition, IEnumerable<DataQueryColumn> columns);

        DataQueryRecord Create(string name, Guid serviceId, string subCollection, IEnumerable<DataQueryColumn> columns);

        ObjectInfo Copy(Guid dataQueryId, string name);

        IEnumerable<DataQueryColumn> GetSqlQueryColumns(string sqlQuery);

        DataQueryRequestResult GetSqlQueryData(string sqlQuery, int timeoutSeconds, Action<DbCommand> prepare = null);

        void LoadDataQuerySchemaLocalization(DataQueryInfo dataQuery, Dictionary<Guid, LocalizationStringValue[]> titleLocalization);

        Dictionary<Guid, string> GetExpressionLocalizations(string className, Dictionary<Guid, string> expressions);
    }
}
