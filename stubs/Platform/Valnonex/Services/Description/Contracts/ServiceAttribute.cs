// Stand-in for the application platform.
using System;

namespace Valnonex.Services.Description.Contracts
{
    /// <summary>Names the pickup/service that supplies the values of a member.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class ServiceAttribute : Attribute
    {
        public ServiceAttribute(string name) { Name = name; }
    
        public string Name { get; }
    }
}
