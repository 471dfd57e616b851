#region

using System;

#endregion

namespace Valnonex.FunctionEngine.Contracts
{
    /// <summary>
    /// Attribute that maps an enum value to a process/resource name string.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class ProcessNameAttribute : Attribute
    {
        /// <summary>
        /// Gets or sets the explicit process name.
        /// </summary>
        public string? Name { get; set; }
        /// <summary>
        /// Gets or sets the JSON path used to resolve the process name at runtime.
        /// </summary>
        public string? JsonPath { get; set; }

        /// <summary>Initializes a new instance of the <see cref="ProcessNameAttribute"/> class.</summary>
        public ProcessNameAttribute() { }

        /// <summary>
        /// Initializes a new instance with an explicit <paramref name="name"/>.
        /// </summary>
        /// <param name="name">The process name to associate with the enum value.</param>
        public ProcessNameAttribute(string name)
        {
            // Both constructors leave JsonPath null; a JSON path can only be supplied through the
            // named property, and setting it here does not clear it, so an attribute may carry
            // both a Name and a JsonPath.
            Name = name;
        }
    }
}
