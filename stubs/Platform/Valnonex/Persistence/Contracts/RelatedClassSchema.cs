// Stand-in for the application platform.
using System;

namespace Valnonex.Persistence.Contracts
{
    /// <summary>A class related to a type's main class, with the relation's cardinality.</summary>
    public class RelatedClassSchema : RelatedClassInfo
    {
        public string Title { get; set; }
    }
}
