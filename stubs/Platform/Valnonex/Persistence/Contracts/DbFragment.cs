// Stand-in for the application platform: one fragment (class row) of a stored object.
using System;

namespace Valnonex.Persistence.Contracts
{
    /// <summary>A fragment of a record: one row of the class table <see cref="TableName"/>, read and written through <see cref="Adapter"/>.</summary>
    public class DbFragment
    {
        public DbFragment()
        {
        }

        public DbFragment(string tableName)
        {
            TableName = tableName;
        }

        public string TableName { get; protected set; }

        public FragmentAdapter Adapter { get; set; }

        /// <summary>The fragment ID (column ID).</summary>
        public Guid Id => Adapter == null ? Guid.Empty : Adapter.GetValue<Guid>("ID");

        /// <summary>Links this fragment to a target of the n:m relation attribute.</summary>
        public System.Collections.Generic.List<Guid> GetRelations(string attributeName) => new System.Collections.Generic.List<Guid>(Adapter.GetRelations(attributeName));

        public void AddRelation(string attributeName, Guid targetId) => Adapter.AddRelation(attributeName, targetId);

        /// <summary>Removes the link to a target of the n:m relation attribute.</summary>
        public void RemoveRelation(string attributeName, Guid targetId) => Adapter.RemoveRelation(attributeName, targetId);

        /// <summary>Removes every link of the n:m relation attribute.</summary>
        public void ClearRelations(string attributeName)
        {
            foreach (Guid target in GetRelations(attributeName)) RemoveRelation(attributeName, target);
        }

        /// <summary>The owning object's ID.</summary>
        public Guid ObjectId => Adapter == null ? Guid.Empty : Adapter.GetValue<Guid>("Expression-ObjectID");

        /// <summary>True when the fragment was removed (and not yet written).</summary>
        public bool IsDeleted => Adapter?.Source?.RowState == System.Data.DataRowState.Deleted;
    }
}
