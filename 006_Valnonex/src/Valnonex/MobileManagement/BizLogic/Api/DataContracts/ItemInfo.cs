/*
 * Base for contracts filled from a data row: subclasses implement Init and read columns with these
 * helpers, which find each column by name and return a default when it is DB NULL.
 */
using System.Data.Common;

namespace Valnonex.MobileManagement.BizLogic.Api.DataContracts {
    public abstract class ItemInfo {
        public abstract void Init(DbDataReader reader);
        protected string GetStringValue(DbDataReader reader, string name) {
            return reader.IsDBNull(reader.GetOrdinal(name)) ? null : reader.GetString(reader.GetOrdinal(name));
        }

        protected bool GetBooleanValue(DbDataReader reader, string name) {
            // GetBoolean runs only for a non-NULL column, so NULL yields false.
            return !reader.IsDBNull(reader.GetOrdinal(name)) && reader.GetBoolean(reader.GetOrdinal(name));
        }

        protected int GetIntValue(DbDataReader reader, string name) {
            return reader.IsDBNull(reader.GetOrdinal(name)) ? 0 : reader.GetInt32(reader.GetOrdinal(name));
        }
    }
}
