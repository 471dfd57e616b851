/*
 * Exposes a single DataRow as a fragment adapter: GetId reads the row's Id column, and DBNull is
 * mapped to and from default values.
 */
using System;
using System.Data;

namespace Valnonex.ServiceRepository.BizLogic.Persistence
{
    public class DataRowAdapter : IFragmentAdapter
    {
        private readonly DataRow _data;

        public DataRowAdapter(DataRow data)
        {
            _data = data;
        }
        
        public Guid GetId()
        {
            return (Guid)_data["Id"];
        }

        public T GetValue<T>(string column)
        {
            var value = _data[column];
            if (value == DBNull.Value)
            {
                return default(T);
            }
            return (T)value;
        }

        public void SetValue<T>(string column, T value)
        {
            // An empty Guid or a null reference-type value is stored as DBNull.Value, so reading
            // it back through GetValue gives default(T) again.
            if (value is Guid && value.Equals(Guid.Empty) || typeof(T).IsClass && value == null)
            {
                _data[column] = DBNull.Value;
            }
            else
            {
                _data[column] = value;
            }
        }
    }
}
