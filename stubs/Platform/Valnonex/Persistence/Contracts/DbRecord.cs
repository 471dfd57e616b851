// Stand-in for the application platform: a stored record (one object) of the data layer.
using System;

namespace Valnonex.Persistence.Contracts
{
    /// <summary>
    /// A record: one object of a type, read and written through <see cref="Adapter"/> (which holds the
    /// object's fragments). Record classes expose their fragments by Adapter.GetFragment&lt;T&gt;().
    /// </summary>
    public class DbRecord
    {
        public RecordAdapter Adapter { get; set; }

        /// <summary>The object ID.</summary>
        public virtual Guid Id => Adapter == null ? Guid.Empty : Adapter.GetId();

        /// <summary>The type name of the object (the repository key).</summary>
        public string EntityName => Adapter?.TypeName;

        /// <summary>Validation text the behaviours add to; a save with text here fails.</summary>
        public string ValidationError { get; set; }
    }
}
