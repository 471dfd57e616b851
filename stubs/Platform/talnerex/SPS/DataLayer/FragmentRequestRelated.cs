// Stand-in for the application platform: the references of a relation attribute, as the older request API gives them.
using System;
using System.Collections;
using System.Data;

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

        /// <summary>The fragment whose references <see cref="Load"/> reads (empty: the relation's own fragment).</summary>
        public Guid FragmentID { get; set; }

        /// <summary>The referenced rows of the target class after <see cref="Load"/>.</summary>
        public DataTable DataTable { get; private set; }

        public void Load() => DataTable = _relation.LoadTargets(FragmentID != Guid.Empty ? FragmentID : _relation.OwnFragmentId);

        /// <summary>Adds a reference to the attribute of the fragment, written when its object or fragment is updated.</summary>
        public void AddRef(Guid targetId, Guid fragmentId) => _relation.AddRef(targetId, fragmentId);

        /// <summary>The IDs the attribute of the object's fragment refers to (the object's only fragment of the class).</summary>
        public ArrayList GetRef(Guid objectId) => _relation.GetRef();
    }
}
