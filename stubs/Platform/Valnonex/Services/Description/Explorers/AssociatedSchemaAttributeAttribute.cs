// Stand-in for the application platform: links a contract property to a schema attribute (class and attribute name).
using System;

namespace Valnonex.Services.Description.Explorers
{
    [AttributeUsage(AttributeTargets.Property)]
    public class AssociatedSchemaAttributeAttribute : Attribute
    {
        public AssociatedSchemaAttributeAttribute(string entityClassName, string attributeName)
        {
            EntityClassName = entityClassName;
            AttributeName = attributeName;
        }

        public string EntityClassName { get; }

        public string AttributeName { get; }
    }
}
