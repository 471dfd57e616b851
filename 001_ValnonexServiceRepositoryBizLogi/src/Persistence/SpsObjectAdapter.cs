/*
 * Adapts an SPS object, a set of named tables, to IDbRecordAdapter: values are addressed by table
 * and column, rows of multi-fragment tables are wrapped in DataRowAdapter, and N2M relations are
 * read and added through DbObject.Related. Load must run first, since DbObject is null until it
 * creates or fetches the object. Creating a fragment switches constraint checking off on the data
 * set and Update switches it back on before saving, so constraint violations caused by new
 * fragments surface in Update rather than when the row is added.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Valnonex.BizLogic.Client;
using Valnonex.Contracts.Common;
using Valnonex.Contracts.Platform;
using Valnonex.ServiceRepository.Contracts.DataContracts;
using Valnonex.ServiceRepository.Contracts.Queryable;
using talnerex.SPS.DataLayer;

namespace Valnonex.ServiceRepository.BizLogic.Persistence
{
    public class SpsObjectAdapter : IDbRecordAdapter
    {
        private readonly Guid _typeId;
        private readonly Guid _objectId;
        private SpsDataSetLocalizer _localizer;

        public SpsObjectAdapter(Guid typeId)
        {
            _typeId = typeId;
        }

        /// <summary>
        /// An objectId of Guid.Empty makes Load create a new object, just as the type-only
        /// constructor does.
        /// </summary>
        public SpsObjectAdapter(Guid typeId, Guid objectId)
        {
            _typeId = typeId;
            _objectId = objectId;
        }

        protected SPSObject DbObject { get; set; }

        public Guid ObjectId
        {
            get { return _objectId; }
        }

        public Guid TypeId
        {
            get { return _typeId; }
        }

        public Guid GetId()
        {
            return DbObject.ObjectID;
        }

        public T GetValue<T>(string table, string column)
        {
            var value = DbObject[table][column];

            if (value == DBNull.Value)
                return default(T);
            return (T)value;
        }

        /// <summary>
        /// Created on first use from the loaded object's data set and then cached, so it must not
        /// be read before Load.
        /// </summary>
        public SpsDataSetLocalizer Localizer
        {
            get { return _localizer ?? (_localizer = new SpsDataSetLocalizer(DbObject.ObjectDataSet)); }
        }

        public void SetValue<T>(string table, string column, T value)
        {
            // Guid.Empty and null references are stored as DBNull, which GetValue turns back into
            // default(T).
            if ((value is Guid && value.Equals(Guid.Empty)) || (typeof(T).IsClass && value == null))
                DbObject[table][column] = DBNull.Value;
            else
                DbObject[table][column] = value;
        }

        public bool TryGetValue<T>(string table, string column, out T result)
        {
            result = default(T);
            // DBNull or a value of a different runtime type gives false, with result left at
            // default(T).
            if (DbObject[table][column] is T)
            {
                result = GetValue<T>(table, column);
                return true;
            }
            return false;
        }

        public void Update()
        {
            try
            {
                // Turning EnforceConstraints back on validates every row added while it was off,
                // notably by CreateMultiFragmentAdapter, and throws if any constraint fails.
                DbObject.ObjectDataSet.EnforceConstraints = true;
            }
            catch (Exception e)
            {
                if (DbObject.ObjectDataSet.HasErrors)
                {
                    // Logs the first erroneous row of each table, with the row error as
                    // placeholder {0} and the exception message as {1}, then rethrows so
                    // DbObject.Update is never reached.
                    foreach (DataTable dataTable in DbObject.ObjectDataSet.Tables)
                    {
                        DataRow[] rowsInError = dataTable.GetErrors();
                        if (rowsInError.Length > 0)
                        {
                            LoggerManager.GetLog().Error("Error on Db operation in Service Repository with error {1}: {0}", rowsInError[0].RowError, e.Message);
                        }
                    }
                }
                throw;
            }
            DbObject.Update();
        }

        public IFragmentAdapter GetMultiFragmentAdapter(string table, int index)
        {
            // Returns null for an index at or past the row count, for example index 3 on a table
            // with three rows; rows are taken in the data table's order.
            return DbObject.ObjectDataSet.Tables[table].Rows.Count <= index ? null:
                new DataRowAdapter(DbObject.ObjectDataSet.Tables[table].Rows[index]);
        }

        public IFragmentAdapter GetMultiFragmentAdapter(string table, Guid fragmentId)
        {
            // Returns null when the object has no row with that fragment id in the table.
            var row = DbObject[table, fragmentId];
            return row == null ? null : new DataRowAdapter(row);
        }

        public IFragmentAdapter CreateMultiFragmentAdapter(string table, Guid fragmentId)
        {
            var row = DbObject.CreateFragment(table);
            // The id is set before the row is added, and constraint checks are switched off so the
            // new row is not validated until Update.
            row["Id"] = fragmentId;
            DbObject.ObjectDataSet.EnforceConstraints = false;
            DbObject.AddFragment(table, row);
            return new DataRowAdapter(row);
        }

        public IFragmentAdapter CreateMultiFragmentAdapter(string table)
        {
            return CreateMultiFragmentAdapter(table, Guid.NewGuid());
        }

        public int GetMultiFragmentsCount(string table)
        {
            return DbObject.GetFragmentCount(table);
        }

        public void Delete()
        {
            DbObject.Delete();
        }

        public virtual void Load(bool getAllCultures = false)
        {
            if (ObjectId == Guid.Empty)
            {
                // A new object gets a fresh Guid, which GetId then returns.
                DbObject = ObjectRequest.CreateObject(TypeId, Guid.NewGuid());
            } else
            {
                var request = new ObjectRequest(TypeId, ObjectId) { GetAllCultures = getAllCultures };
                request.Load();
                DbObject = request.SpsObject;
            }
        }

        public Guid[] GetRelationsN2M(string table, string column)
        {
            // Copies the referenced ids into a new array sized to their count, so callers get
            // their own array.
            var related = DbObject.Related[table, column].GetRef();

            var result = new Guid[related.Count];
            related.CopyTo(result);
            return result;
        }

        public Guid[] GetRelationsMultiFragmentN2M(string table, string column, Guid fragmentId)
        {
            var related = DbObject.Related[table, column].GetRef(fragmentId);

            var result = new Guid[related.Count];
            related.CopyTo(result);
            return result;
        }

        public void AddRelationN2M(string table, string column, Guid refId)
        {
            DbObject.Related[table, column].AddRef(refId);
        }

        public void AddRelationMultiFragmentN2M(string table, string column, Guid fragmentId, Guid refId)
        {
            DbObject.Related[table, column].AddRef(refId, fragmentId);
        }

        public void SetNullValue(string table, string column)
        {
            DbObject[table][column] = DBNull.Value;
        }

        public IEnumerable<ResourceLocalization<T>> GetLocalizations<T>(string table) where T : class, new()
        {
            return Localizer.GetLocalizations<T>(table);
        }

        public IEnumerable<ResourceLocalization<T>> GetFragmentLocalizations<T>(string multifragmentTable, Guid id)
            where T : class, new()
        {
            return Localizer.GetFragmentLocalizations<T>(multifragmentTable, id);
        }

        public void SetLocalization<T>(string table, ResourceLocalization<T> resourceLocalization) where T : class, new()
        {
            Localizer.SetLocalization(table, resourceLocalization);
        }

        public void SetFragmentLocalizations<T>(string fragmentTable, Guid id, ResourceLocalization<T> resourceLocalization) where T : class, new()
        {
            Localizer.SetFragmentLocalization(fragmentTable, id, resourceLocalization);
        }
    }
}
