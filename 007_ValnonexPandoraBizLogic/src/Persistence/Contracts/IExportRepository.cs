/*
 * Declares the loading calls an export uses to fill a DataSet the caller passes in: rows by key
 * values or by a where expression, n:m relation rows of one object, and templates.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence.Contracts
{
    /// <summary>Loads the rows an export writes into the export's DataSet.</summary>
    public interface IExportRepository
    {
        /// <summary>
        /// Here columns defaults to null and allCultures to false; the where-expression overload
        /// has no defaults, so callers must pass both.
        /// </summary>
        void LoadRows(DataSet ds, string tableName, string keyColumn, Guid[] keyValues, IEnumerable<string> columns = null, bool allCultures = false);
        void LoadRows(DataSet ds, string tableName, string whereExpression, IEnumerable<string> columns, bool allCultures);
        bool LoadNmRow(DataSet ds, Guid objectId, Guid relatedId, string tableName, string relationName);
        void LoadNmRows(DataSet ds, Guid objectId, TableInfo table, string[] relationNames);
        void LoadNmRows(DataSet ds, Guid objectId, string tableName, string[] relationNames);
        Dictionary<Guid, Guid[]> LoadTemplates(DataSet ds, Guid[] templateIds);
    }
}
