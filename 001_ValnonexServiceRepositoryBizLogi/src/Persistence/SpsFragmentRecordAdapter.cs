/*
 * Adapts a single SPS fragment to IDbRecordAdapter, so that a record can read and write its
 * columns, save or delete it and reach its localizations. Load must run first: it either creates a
 * new fragment with a fresh id or fetches an existing one, then builds the localizer over the
 * fragment's data set, and every other member relies on both. The multi-fragment and N2M relation
 * members throw NotSupportedException, so records that need them must use a different adapter.
 */
using System;
using System.Collections.Generic;
using Valnonex.ServiceRepository.Contracts.DataContracts;
using talnerex.SPS.DataLayer;

namespace Valnonex.ServiceRepository.BizLogic.Persistence
{
    public class SpsFragmentRecordAdapter : IDbRecordAdapter
    {
        private readonly Guid _classId;
        private readonly Guid _fragmentId;
        private SPSFragment _dbObject;
        private SpsDataSetLocalizer _localizer;

        public SpsFragmentRecordAdapter(Guid classId, Guid fragmentId)
        {
            _classId = classId;
            _fragmentId = fragmentId;
        }

        /// <summary>
        /// With no fragment id, _fragmentId stays Guid.Empty and Load creates a new fragment
        /// instead of loading one.
        /// </summary>
        public SpsFragmentRecordAdapter(Guid classId)
        {
            _classId = classId;
        }

        public Guid GetId()
        {
            return (Guid)_dbObject["Id"];
        }

        /// <summary>
        /// The table argument is not used; columns are read straight from the fragment. A DBNull
        /// column yields default(T), such as Guid.Empty or null; otherwise the stored value is
        /// unboxed, which throws InvalidCastException unless T is its exact type, for example
        /// asking for long when an int is stored.
        /// </summary>
        public T GetValue<T>(string table, string column)
        {
            var value = _dbObject[column];
            if (value == DBNull.Value)
                return default(T);
            return (T)value;
        }

        public void SetValue<T>(string table, string column, T value)
        {
            // Guid.Empty and null references are written as DBNull, so they read back through
            // GetValue as default(T): SetValue with Guid.Empty stores DBNull and GetValue<Guid>
            // then returns Guid.Empty again.
            if ((value is Guid && value.Equals(Guid.Empty)) || (typeof(T).IsClass && value == null))
                _dbObject[column] = DBNull.Value;
            else
            {
                _dbObject[column] = value;
            }
        }

        public bool TryGetValue<T>(string table, string column, out T result)
        {
            result = default(T);
            // DBNull or a value of another type fails the is test, leaving result at default(T)
            // and returning false instead of throwing as GetValue would.
            if (_dbObject[column] is T)
            {
                result = GetValue<T>(table, column);
                return true;
            }
            return false;
        }

        public void Update()
        {
            _dbObject.Update();
        }

        public IFragmentAdapter GetMultiFragmentAdapter(string plslXamlComponentClassVersion, int index)
        {
            throw new NotSupportedException();
        }

        public IFragmentAdapter GetMultiFragmentAdapter(string plslXamlComponentClassVersion, Guid fragmentId)
        {
            throw new NotSupportedException();
        }

        public IFragmentAdapter CreateMultiFragmentAdapter(string plslXamlComponentClassVersion)
        {
            throw new NotSupportedException();
        }

        public IFragmentAdapter CreateMultiFragmentAdapter(string table, Guid fragmentId)
        {
            throw new NotSupportedException();
        }

        public int GetMultiFragmentsCount(string table)
        {
            throw new NotSupportedException();
        }

        public void Delete()
        {
            _dbObject.Delete();
        }

        public void Load(bool getAllCultures = false)
        {
            if (_fragmentId == Guid.Empty)
            {
                // A new fragment gets a fresh Guid; getAllCultures only applies when an existing
                // fragment is loaded.
                _dbObject = FragmentRequest.CreateFragment(_classId, Guid.NewGuid());
            }
            else
            {
                var request = new FragmentRequest(_classId, _fragmentId) { GetAllCultures = getAllCultures };
                request.Load();
                _dbObject = request.SpsFragment;
            }
            // Rebuilt on every load so localization calls work on the current fragment's data set.
            _localizer = new SpsDataSetLocalizer(_dbObject.FragmentDataSet);
        }

        public Guid[] GetRelationsN2M(string table, string column)
        {
            throw new NotSupportedException();
        }

        public Guid[] GetRelationsMultiFragmentN2M(string table, string column, Guid fragmentId)
        {
            throw new NotSupportedException();
        }

        public void AddRelationN2M(string table, string column, Guid refId)
        {
            throw new NotSupportedException();
        }

        public void AddRelationMultiFragmentN2M(string table, string column, Guid fragmentId, Guid refId)
        {
            throw new NotSupportedException();
        }

        public void SetNullValue(string table, string column)
        {
            _dbObject[column] = DBNull.Value;
        }

        public IEnumerable<ResourceLocalization<T>> GetLocalizations<T>(string table) where T : class, new()
        {
            return _localizer.GetLocalizations<T>(table);
        }

        public IEnumerable<ResourceLocalization<T>> GetFragmentLocalizations<T>(string multifragmentTable, Guid id) where T : class, new()
        {
            return _localizer.GetFragmentLocalizations<T>(multifragmentTable, id);
        }

        public void SetLocalization<T>(string table, ResourceLocalization<T> resourceLocalization) where T : class, new()
        {
            _localizer.SetLocalization<T>(table, resourceLocalization);
        }

        public void SetFragmentLocalizations<T>(string fragmentTable, Guid id, ResourceLocalization<T> resourceLocalization) where T : class, new()
        {
            _localizer.SetFragmentLocalization<T>(fragmentTable, id, resourceLocalization);
        }
    }
}
