// Stand-in for the application platform.
using System;

namespace Valnonex.Persistence.Contracts
{
    /// <summary>One sort column of a query.</summary>
    public class Order
    {
        public string Column { get; set; }
    
        public OrderType Type { get; set; }
    }
}
