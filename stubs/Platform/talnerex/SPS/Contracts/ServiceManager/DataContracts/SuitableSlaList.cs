// Stand-in for the application platform: the service level agreements that suit a ticket, tightest first.
using System;
using System.Collections.Generic;
using System.Linq;

namespace talnerex.SPS.Contracts.ServiceManager.DataContracts
{
    public class SuitableSlaList
    {
        public SuitableSlaList(IEnumerable<Guid> items)
        {
            Items = items.ToList();
        }

        public IReadOnlyList<Guid> Items { get; }

        /// <summary>The tightest agreement, or Guid.Empty when none suits.</summary>
        public Guid TightestItem => Items.Count == 0 ? Guid.Empty : Items[0];
    }
}
