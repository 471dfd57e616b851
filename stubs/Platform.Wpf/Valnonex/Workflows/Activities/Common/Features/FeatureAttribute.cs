// Stand-in for the application platform (workflow designer support).
using System;
namespace Valnonex.Workflows.Activities.Common.Features
{
    /// <summary>Attaches a designer feature to an activity type.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class FeatureAttribute : Attribute
    {
        public FeatureAttribute(Type type)
        {
            Type = type;
        }

        public Type Type { get; }
    }
}
