// Stand-in for the application platform: the type of an object from its ID (the SPSCommonClassBase row the object uses).
using System;
using System.Collections.Generic;
using System.Data;
using Stubs.Data;

namespace talnerex.ServiceManager.BizLogic.Utility
{
    public static class ObjectIdExtensions
    {
        /// <summary>The object's type ID, or Guid.Empty when no SPSCommonClassBase row belongs to the object.</summary>
        public static Guid GetTypeId(this Guid objectId)
        {
            if (!SqlDb.TableExists("SPSCommonClassBase")) return Guid.Empty;
            DataTable table = SqlDb.Query("SELECT TypeID FROM SPSCommonClassBase WHERE UsedInType = @id OR [Expression-ObjectID] = @id",
                new Dictionary<string, object> { { "@id", objectId } });
            return table.Rows.Count > 0 && table.Rows[0][0] is Guid id ? id : Guid.Empty;
        }
    }
}
