// Stand-in for the application platform: context handed to entity behaviours.
using System;

namespace Valnonex.Persistence.Contracts
{
    /// <summary>Context handed to entity behaviours while a record is saved or removed.</summary>
    public class BehaviorActionContext
    {
        /// <summary>Add (new record), Update (changed record) or Remove.</summary>
        public BehaviorAction Action { get; set; }

        /// <summary>The record as stored before this change (Update and Remove).</summary>
        public DbRecord OldValue { get; set; }

        /// <summary>The record's object ID.</summary>
        public Guid Id { get; set; }

        /// <summary>What the caller hands the behaviours along (e.g. the delete request).</summary>
        public object Data { get; set; }
    }
}
