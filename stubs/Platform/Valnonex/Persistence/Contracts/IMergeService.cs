// Stand-in for the application platform: compares two versions of an object's data and applies the differences to a third.
using System.Collections.Generic;

namespace Valnonex.Persistence.Contracts
{
    public interface IMergeService
    {
        /// <summary>
        /// The changes from the old to the new data (JSON: per class table an object or an array of row objects);
        /// <paramref name="full"/> lists every value of the new rows, changed or not.
        /// </summary>
        IEnumerable<MergeEntity> GetChanges(string typeName, string oldData, string newData, bool full);

        /// <summary>Applies the changes to the entity's tables (rows matched by ID).</summary>
        void ApplyChanges(MinimalEntity data, IEnumerable<MergeEntity> changes);
    }
}
