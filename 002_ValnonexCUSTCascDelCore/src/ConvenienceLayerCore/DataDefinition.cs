/*
 * Base for typed definitions that tie a fragment DataRow to its owning ConfigurationItem, reading
 * IDs straight from the row's columns. A static helper loads a table, optionally filtered, into a
 * DataTable.
 */
using System;
using System.Data;
using Valnonex.CUSTUtility.Core;
using ReferenceType=System.String;

using talnerex.SPS.DataLayer;
using talnerex.SPS.DataLayer.Transaction;

namespace ConvenienceLayerCore {
    public abstract class DataDefinition {

        protected ConfigurationItem			            _configurationItem;
        protected SPSFragment 						    _fragment;

        /// <summary>
        /// Fragment row columns; ObjectId and FragmentId read "Expression-ObjectID" and "ID" from
        /// among them.
        /// </summary>
        protected static string[] _fragmentColumns = { "ID", "Expression-ObjectID", "TimeStamp", "Base-ClassAccessControl", "Expression-TypeCase", "Expression-TypeID", "TypeID" };

        protected DataRow _dataRow;

        public ConfigurationItem ConfigurationItem
        {
            get { return _configurationItem; }
        }

        public Guid ObjectId
        {
            // Unboxing requires the cell to hold a Guid, so a DBNull value throws
            // InvalidCastException.
            get { return (Guid)_dataRow["Expression-ObjectID"]; }
        }

        public Guid FragmentId
        {
            get { return (Guid)_dataRow["ID"]; }
        }

        public DataRow FragmentDataRow
        {
            get { return _dataRow; }
        }

        protected string							    _displayExpression;

        protected DataDefinition()				         {}


        public static DataTable LoadTable(string tableName, string whereClause = "")
        {
            DataSet dataSet = new DataSet();
            // Each "]" in the name is doubled so the name stays inside one bracketed identifier,
            // e.g. "a]b" becomes [a]]b], and a null name becomes []. The where clause is appended
            // as given.
            DataLayerUtils.FillDataSet(dataSet, @"SELECT * FROM [" + (tableName ?? "").Replace("]", "]]") + @"]" + (string.IsNullOrEmpty(whereClause) ? "" : " WHERE " + whereClause));
            // The single SELECT fills one table, which is returned.
            return dataSet.Tables[0];
        }
    }
}
