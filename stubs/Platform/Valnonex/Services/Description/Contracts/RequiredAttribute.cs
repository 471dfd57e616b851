// Stand-in for the application platform.
using System;

namespace Valnonex.Services.Description.Contracts
{
    /// <summary>Marks a described member as required.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter)]
    public class RequiredAttribute : Attribute
    {
    }
}
