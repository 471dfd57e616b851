// Stand-in for the application platform.
using System;

namespace Valnonex.Services.Description.Contracts
{
    /// <summary>Resource key of the display name of a described type or member.</summary>
    [AttributeUsage(AttributeTargets.All)]
    public class DisplayNameAttribute : Attribute
    {
        public string Name { get; set; }
    }
}
