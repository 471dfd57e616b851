// Stand-in for the application platform: the data access service of the persistence layer.
using System;
using System.Collections.Generic;
using System.Data;

namespace Valnonex.Persistence.Contracts
{
    /// <summary>
    /// Reads and writes class data by ASQL (see Stubs.Data.Asql for the translated forms). "Unsecure"
    /// reads skip row security, which the stand-in does not have, so they equal the secure ones.
    /// Parameters are (name, value) pairs named @Name in the expressions.
    /// </summary>
    public interface IDbProvider
    {
        DataTable GetData(string tableName, string columnList, string whereExpression, params (string Name, object Value)[] parameters);
        DataTable GetData(string tableName, string columnList, QueryOptions options);
        T[] GetData<T>(string tableName, string columnList, string whereExpression, Func<DataRow, T> factory);
        T[] GetData<T>(string tableName, string columnList, QueryOptions options, Func<DataRow, T> factory);
        DataTable GetUnsecureData(string tableName, string columnList, string whereExpression, params (string Name, object Value)[] parameters);
        DataTable GetUnsecureData(string tableName, string columnList, QueryOptions options);
        T[] GetUnsecureData<T>(string tableName, string columnList, string whereExpression, Func<DataRow, T> factory);
        T[] GetUnsecureData<T>(string tableName, string columnList, string whereExpression, Func<DataRow, T> factory, params (string Name, object Value)[] parameters);
        T[] GetUnsecureData<T>(string tableName, string columnList, QueryOptions options, Func<DataRow, T> factory);
        /// <summary>All columns except the excluded ones.</summary>
        DataTable GetDataColumnExclude(string tableName, IEnumerable<string> excludedColumns, QueryOptions options);
        /// <summary>The class rows (table named after the class) and their localizations (table "Class-CI", rows whose Owner is one of them).</summary>
        DataSet GetDataAndLocalization(string tableName, string columnList, string whereExpression);

        /// <summary>Sets attributes ("A, B") to values ("expr AS A, expr AS B") where the condition holds; returns the rows changed.</summary>
        int Update(string tableName, string attributes, string values, string whereExpression);
        int Update(Guid classId, string attributes, string values, string whereExpression);
        /// <summary>Deletes the rows of a class where the condition holds.</summary>
        int Delete(string tableName, string whereExpression);
        /// <summary>Deletes an object: its row in the type table and its fragments in every class of the type.</summary>
        void Delete(Guid typeId, Guid objectId);

        /// <summary>One value of an object (type-rooted ASQL: RelatedClass.Attr ...); null when the object has none.</summary>
        object GetValue(Guid typeId, Guid objectId, string expression, string whereExpression = null);
        object GetValue(string typeName, Guid objectId, string expression, string whereExpression = null);
        /// <summary>All values of an expression over one object.</summary>
        IList<object> GetValues(Guid typeId, Guid objectId, ColumnInfo column, string whereExpression = null);
        /// <summary>One column of one fragment (row of the class with that ID).</summary>
        object GetClassValue(Guid classId, Guid fragmentId, string column);
        int GetRecordCount(string tableName, string whereExpression, (string Name, object Value)[] parameters = null, bool unsecure = false);

        DataTable ExecuteQuery(string sql, params (string Name, object Value)[] parameters);

        /// <summary>Runs a stored procedure and reads each row; the stand-in database has none, so this throws NotSupportedException.</summary>
        T[] ExecuteStoredProcedure<T>(string procedureName, Func<IDataRecord, T> read, Action<System.Data.Common.DbCommand> parameters);

        /// <summary>Runs the work in one transaction (committed when it returns, rolled back when it throws).</summary>
        void RunInUiTransaction(Action action);
        T RunInUiTransaction<T>(Func<T> func);

        Guid TypeGetIdFromName(string typeName);
        Guid ClassGetIdFromName(string className);
        string GetMetaInfo(string className, string key);
    }
}
