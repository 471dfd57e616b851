// Stand-in for the application platform: base of domain entities identified by a Guid.
using System;

namespace Valnonex.Persistence.Contracts
{
    public abstract class Entity
    {
        private Guid _id;

        public virtual Guid Id
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>True while the entity has no identity yet.</summary>
        public bool IsTransient()
        {
            return Id == Guid.Empty;
        }

        /// <summary>Gives a transient entity a new identity.</summary>
        public void GenerateNewIdentity()
        {
            if (IsTransient())
                Id = Guid.NewGuid();
        }

        /// <summary>Sets the identity, unless the given one is empty.</summary>
        public void ChangeCurrentIdentity(Guid identity)
        {
            if (identity != Guid.Empty)
                Id = identity;
        }
    }
}
