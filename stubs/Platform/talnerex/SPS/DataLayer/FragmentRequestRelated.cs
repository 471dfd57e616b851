// Stand-in for the application platform: the references of a relation attribute, as the older request API gives them.
using System;
using System.Collections;

namespace talnerex.SPS.DataLayer
{
    /// <summary>Wraps an object's <see cref="SPSRelation"/> (obj.Related[className, attributeName]).</summary>
    public class FragmentRequestRelated
    {
        private readonly SPSRelation _relation;

        public FragmentRequestRelated(SPSRelation relation)
        {
            _relation = relation;
        }

        public static implicit operator FragmentRequestRelated(SPSRelation relation) => relation == null ? null : new FragmentRequestRelated(relation);

        /// <summary>The IDs the attribute of the object's fragment refers to (the object's only fragment of the class).</summary>
        public ArrayList GetRef(Guid objectId) => _relation.GetRef();
    }
}
