// Stand-in for the application platform: names the entity attribute paths a contract property maps to.
using System;

namespace Valnonex.Services.Description.Explorers
{
    [AttributeUsage(AttributeTargets.Property)]
    public class TargetAttributePathAttribute : Attribute
    {
        public TargetAttributePathAttribute(params string[] paths)
        {
            Paths = paths;
        }

        public string[] Paths { get; }
    }
}
