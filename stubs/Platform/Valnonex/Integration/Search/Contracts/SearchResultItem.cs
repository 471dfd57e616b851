// Stand-in for the application platform: one hit of the external search index.
using System;

namespace Valnonex.Integration.Search.Contracts
{
    public class SearchResultItem
    {
        public Guid Id { get; set; }

        /// <summary>The index's (mapped) type name of the hit.</summary>
        public string Type { get; set; }

        public double Score { get; set; }
    }
}
