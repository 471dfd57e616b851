// Stand-in for the application platform: one object (or fragment) of a cascade delete.
using System;

namespace Valnonex.BizLogic.Client.CascadeDelete
{
    public class DeleteObjectInfo
    {
        /// <summary>The object ID (the fragment ID when <see cref="IsFragment"/>).</summary>
        public Guid Id { get; set; }
        /// <summary>The object type (the class when <see cref="IsFragment"/>).</summary>
        public Guid TypeId { get; set; }
        /// <summary>Stops the whole delete when this object is found as a related one.</summary>
        public bool BlockDelete { get; set; }
        public bool IsFragment { get; set; }
        public bool HideInDialog { get; set; }
        /// <summary>Listed, but not deleted.</summary>
        public bool SkipDelete { get; set; }
    }
}
