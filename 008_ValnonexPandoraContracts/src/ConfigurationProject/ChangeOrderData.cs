/*
 * Pairs a change id with its requested new position, which may be null.
 */
using System;

namespace Valnonex.Pandora.Contracts.ConfigurationProject
{
    public class ChangeOrderData
    {
        public Guid ChangeId { get; set; }
        public int? NewOrder { get; set; }
    }
}
