// Stand-in for the application platform: the relation attributes of an object's fragments.
using System;
using System.Collections.Generic;

namespace talnerex.SPS.DataLayer
{
    /// <summary><c>obj.Related[className, attributeName]</c>: the references the attribute of the object's fragment of the class holds.</summary>
    public class SPSRelatedCollection
    {
        private readonly SPSObject _owner;
        private readonly SPSFragment _fragment;
        private readonly Dictionary<string, SPSRelation> _relations = new Dictionary<string, SPSRelation>(StringComparer.OrdinalIgnoreCase);

        public SPSRelatedCollection(SPSObject owner)
        {
            _owner = owner;
        }

        public SPSRelatedCollection(SPSFragment fragment)
        {
            _fragment = fragment;
        }

        public SPSRelation this[string className, string attributeName]
        {
            get
            {
                string key = className + "." + attributeName;
                if (!_relations.TryGetValue(key, out SPSRelation relation))
                    _relations[key] = relation = _owner == null ? new SPSRelation(_fragment, attributeName) : new SPSRelation(_owner, className, attributeName);
                return relation;
            }
        }

        /// <summary>Writes the references added since the object was loaded (run by SPSObject.Update / SPSFragment.Update).</summary>
        internal void Save()
        {
            foreach (SPSRelation relation in _relations.Values) relation.Save();
        }
    }
}
