/*
 * Groups object ids by type id, each with an optional name, in sorted order, and can flatten them
 * into type and object pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Valnonex.CUSTUtility.Core
{
    public class ObjectsCollection : SortedList<Guid, SortedList<Guid, string>>
    {
        public void Add(Guid typeId,Guid objectId, string name = null)
        {
            SortedList<Guid,string> list;

            if (!TryGetValue(typeId, out list))
            {
                list = new SortedList<Guid, string>();
                this[typeId] = list;
            }

            // An existing name is replaced only by a non-blank one, so adding (t, o, "A") then (t,
            // o, null) keeps "A"; a new object is stored even with a null name.
            if (list.TryGetValue(objectId, out string val))
            {
                if (!string.IsNullOrWhiteSpace(name)) list[objectId] = name;
            }
            else list[objectId] = name;
        }

        /// <summary>
        /// Pairs come out ordered by type id, then object id, and names are dropped.
        /// </summary>
        public PairList<Guid> Flatten()
        {
            var list = new PairList<Guid>();
            using (var tenum = this.GetEnumerator())
            {
                while (tenum.MoveNext())
                {
                    var pair = tenum.Current;
                    list.AddRange(pair.Value.Select(a => new Pair<Guid>(pair.Key, a.Key)));
                }
            }

            return list;
        }
    }
}
