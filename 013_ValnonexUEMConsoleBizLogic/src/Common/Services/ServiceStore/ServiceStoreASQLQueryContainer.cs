using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Valnonex.UEMConsole.Common.Add;
using Valnonex.UEMConsole.Common.Models.Enums.ServiceStore;

namespace Valnonex.UEMConsole.Common.Services.ServiceStore
{
    /// <summary>
    /// One ASQL query over a data definition: the columns (by name), the where clause, the
    /// parameters of calculated columns and the row mapping.
    /// </summary>
    public class ServiceStoreASQLQueryContainer<T>
    {
        public ServiceStoreASQLQueryContainer(ServiceStoreDataDefinitions dataDefinition, List<string> columns, Func<DataRow, T> map)
        {
            DataDefinition = dataDefinition;
            Columns = columns;
            Map = map;
            WhereClause = string.Empty;
        }

        public ServiceStoreDataDefinitions DataDefinition { get; private set; }

        public List<string> Columns { get; private set; }

        public Func<DataRow, T> Map { get; private set; }

        public string WhereClause { get; set; }

        /// <summary>
        /// Arguments of calculated columns, by column name.
        /// </summary>
        public Dictionary<string, object[]> ParamsForExpressions { get; set; }

        /// <summary>
        /// The class the query reads.
        /// </summary>
        public string BaseClass
        {
            get { return DataDefinition.ToDescriptionString(); }
        }

        /// <summary>
        /// "expression AS name, ..." for every column.
        /// </summary>
        public string ColumnClause
        {
            get
            {
                return string.Join(", ", Columns.Select(column =>
                {
                    var expression = ServiceStoreColumnExpressions.Get(DataDefinition, column);
                    object[] args;
                    if (ParamsForExpressions != null && ParamsForExpressions.TryGetValue(column, out args))
                        expression = string.Format(expression, args);
                    return expression + " AS " + column;
                }));
            }
        }
    }
}
