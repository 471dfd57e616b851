// Stand-in for the application platform: one entry of a pickup (enumeration) table.
using System;

namespace Valnonex.Workflows.Contracts.Process
{
    public class PickupValue
    {
        public Guid Id { get; set; }
        public int Value { get; set; }
        public string DisplayString { get; set; }
    }
}
