// Stand-in for the application platform (workflow designer support).
using System;
using System.Activities;
namespace Valnonex.Workflows.Activities.Common.Managers
{
    /// <summary>A workflow variable or argument found in scope: its name, declared type and direction.</summary>
    public class ReferenceItem
    {
        public ReferenceItem(string name, Type declaredType, ArgumentDirection? direction)
        {
            Name = name;
            DeclaredType = declaredType;
            Direction = direction;
        }

        public string Name { get; }

        /// <summary>The type as declared: T for a variable, InArgument&lt;T&gt; etc. for an argument.</summary>
        public Type DeclaredType { get; }

        /// <summary>Null for a variable.</summary>
        public ArgumentDirection? Direction { get; }

        /// <summary>The type of the value held, T for Variable&lt;T&gt; and for XArgument&lt;T&gt;.</summary>
        public Type GetValueType()
        {
            if (DeclaredType != null && typeof(Argument).IsAssignableFrom(DeclaredType) && DeclaredType.IsGenericType)
                return DeclaredType.GetGenericArguments()[0];
            return DeclaredType;
        }
    }
}
