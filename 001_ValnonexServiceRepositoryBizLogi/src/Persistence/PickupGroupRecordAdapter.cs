/*
 * Gives a record access to one row of a pickup group table, inside the data set that PickupBroker
 * returns, and to the fragment rows in other tables that point to that group through its Value.
 * Load must run first: it fetches the data set, finds or creates the group row, and builds the
 * localizer that the localization methods share. Edits stay in memory until Update or Delete sends
 * the whole data set back through PickupBroker.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Valnonex.ServiceRepository.Contracts.DataContracts;
using talnerex.SPS.DataLayer;

namespace Valnonex.ServiceRepository.BizLogic.Persistence
{
    public class PickupGroupRecordAdapter : IDbRecordAdapter
    {
        private Guid _pickupRecordId;
        private readonly string _pickupGroupTable;
        private readonly string _pickupGroupColumn;
        private readonly bool _create;
        private DataSet _pickupData;
        private DataRow _pickupGroupRecordData;
        private SpsDataSetLocalizer _localizer;
        
        public PickupGroupRecordAdapter(Guid pickupRecordId, string pickupGroupTable, string pickupGroupColumn, bool create = false)
        {
            _pickupRecordId = pickupRecordId;
            _pickupGroupTable = pickupGroupTable;
            _pickupGroupColumn = pickupGroupColumn;
            _create = create;
        }

        public Guid GetId()
        {
            return _pickupGroupRecordData != null ? _pickupRecordId : Guid.Empty;
        }

        /// <summary>
        /// The table argument is ignored: every value comes from the single group row set by Load,
        /// and DBNull is returned as default(T).
        /// </summary>
        public T GetValue<T>(string table, string column)
        {
            var value = _pickupGroupRecordData[column];
            if (value == DBNull.Value)
            {
                return default(T);
            }
            return (T)value;
        }

        public void SetValue<T>(string table, string column, T value)
        {
            if (value is Guid && value.Equals(Guid.Empty) || typeof(T).IsClass && value == null)
            {
                _pickupGroupRecordData[column] = DBNull.Value;
            }
            else
            {
                _pickupGroupRecordData[column] = value;
            }
        }

        /// <summary>
        /// Succeeds only when the stored value already has type T. DBNull, or a value of another
        /// type, returns false and leaves result as default(T).
        /// </summary>
        public bool TryGetValue<T>(string table, string column, out T result)
        {
            result = default(T);
            if (_pickupGroupRecordData[column] is T)
            {
                result = GetValue<T>(table, column);
                return true;
            }
            return false;
        }

        public void Update()
        {
            // Load switched constraints off. Turning them back on here makes the DataSet check
            // every row and throw ConstraintException on a violation, before anything is sent to
            // PickupBroker.
            _pickupData.EnforceConstraints = true;
            PickupBroker.Instance.UpdatePickupDataSet(_pickupData);
        }

        public IFragmentAdapter GetMultiFragmentAdapter(string table, int index)
        {
            return new DataRowAdapter(GetRelatedPickupRows(table)[index]);
        }

        public IFragmentAdapter GetMultiFragmentAdapter(string table, Guid fragmentId)
        {
            return new DataRowAdapter(Array.Find(GetRelatedPickupRows(table), 
                dr => (Guid)dr["Id"] == fragmentId));
        }

        public IFragmentAdapter CreateMultiFragmentAdapter(string table)
        {
            return CreateMultiFragmentAdapter(table, Guid.NewGuid());
        }

        /// <summary>
        /// The new row is added to the table at once, but only a later Update saves it. Its group
        /// column is not set here, so it appears in GetRelatedPickupRows only after the caller
        /// assigns that column.
        /// </summary>
        public IFragmentAdapter CreateMultiFragmentAdapter(string table, Guid fragmentId)
        {
            var fragment = _pickupData.Tables[table].NewRow();
            fragment["ID"] = fragmentId;
            _pickupData.Tables[table].Rows.Add(fragment);
            return new DataRowAdapter(fragment);
        }

        private DataRow[] GetRelatedPickupRows(string table)
        {
            // Related rows are those whose group column equals this record's Value. For a group
            // Value of 8, the filter reads "<group column> = 8".
            return _pickupData.Tables[table].Select(String.Format("{0} = {1}", _pickupGroupColumn, _pickupGroupRecordData["Value"]));
        }

        public int GetMultiFragmentsCount(string table)
        {
            return GetRelatedPickupRows(table).Length;
        }
               
        public void Delete()
        {
            // Marks the group row as deleted and sends the data set to PickupBroker at once, so no
            // separate Update call is needed.
            _pickupGroupRecordData.Delete();
            PickupBroker.Instance.UpdatePickupDataSet(_pickupData);
        }       
 
        public void Load(bool getAllLocalization)
        {
            _pickupData = PickupBroker.Instance.GetPickupDataSet();
            _pickupData.EnforceConstraints = false;
            // A new group row is created when create is requested or when no id was given. In both
            // cases the id passed in is replaced by a new Guid.
            if (_create || _pickupRecordId == Guid.Empty)
            {
                _pickupRecordId = Guid.NewGuid();
                _pickupGroupRecordData = _pickupData.Tables[_pickupGroupTable].NewRow();
                _pickupData.Tables[_pickupGroupTable].Rows.Add(_pickupGroupRecordData);
                _pickupGroupRecordData["Id"] = _pickupRecordId;
                // The new Value is one more than the largest Value in the table. With existing
                // Values 3 and 7 it becomes 8; when MAX returns DBNull, the group gets 1.
                var maxValue = _pickupData.Tables[_pickupGroupTable].Compute("MAX(Value)", String.Empty);
                _pickupGroupRecordData["Value"] = (maxValue == DBNull.Value ? 0 : (int)maxValue) + 1;
            }
            else
            {
                // Looks the row up by the table's primary key. When nothing matches, the row stays
                // null and GetId returns Guid.Empty.
                _pickupGroupRecordData = _pickupData.Tables[_pickupGroupTable].Rows.Find(_pickupRecordId);
            }
            _localizer = new SpsDataSetLocalizer(_pickupData);
        }

        public Guid[] GetRelationsN2M(string table, string column)
        {
            throw new NotImplementedException();
        }

        public Guid[] GetRelationsMultiFragmentN2M(string table, string column, Guid fragmentId)
        {
            throw new NotImplementedException();
        }

        public void AddRelationN2M(string table, string column, Guid refId)
        {
            throw new NotImplementedException();
        }

        public void AddRelationMultiFragmentN2M(string table, string column, Guid fragmentId, Guid refId)
        {
            throw new NotImplementedException();
        }

        public void SetNullValue(string table, string column)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The table argument is not used; the localizations returned are always those of this
        /// group row in the group table.
        /// </summary>
        public IEnumerable<ResourceLocalization<T>> GetLocalizations<T>(string table) where T : class, new()
        {
            return _localizer.GetFragmentLocalizations<T>(_pickupGroupTable, _pickupRecordId);
        }

        public IEnumerable<ResourceLocalization<T>> GetFragmentLocalizations<T>(string fragmentTable, Guid id) where T : class, new()
        {
            return _localizer.GetFragmentLocalizations<T>(fragmentTable, id);
        }

        public void SetLocalization<T>(string table, ResourceLocalization<T> resourceLocalization) where T : class, new()
        {
            _localizer.SetFragmentLocalization(_pickupGroupTable, _pickupRecordId, resourceLocalization);
        }

        public void SetFragmentLocalizations<T>(string fragmentTable, Guid id, ResourceLocalization<T> resourceLocalization) where T : class, new()
        {
            _localizer.SetFragmentLocalization(fragmentTable, id, resourceLocalization);
        }
    }
}
