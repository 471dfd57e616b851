// Stand-in for the application platform: the protected data items (objects and fragments shipped with the product).
using System;
using System.Collections.Generic;
using Stubs.Data;
using talnerex.SPS.DataLayer.Schema;

namespace talnerex.SPS.DataLayer.Schema.Internal
{
    /// <summary>Rows of the seed table SchemaProtectedData (ID UNIQUEIDENTIFIER, State INT); an item without a row is not protected.</summary>
    public class ProtectedDataItemCollection
    {
        public DataProtectionState GetProtectionState(Guid id)
        {
            if (!SqlDb.TableExists("SchemaProtectedData")) return DataProtectionState.None;
            object state = SqlDb.Scalar("SELECT State FROM SchemaProtectedData WHERE ID = @id", new Dictionary<string, object> { { "@id", id } });
            return state == null || state is DBNull ? DataProtectionState.None : (DataProtectionState)Convert.ToInt32(state);
        }
    }
}
