/*
 * Marks a property, at most once and not inherited, with a delegate that takes a string, a
 * ModelItem, an object and a bool.
 */
using System;
using System.Activities.Presentation.Model;

namespace Valnonex.Workflows.Activities.Design
{
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    public sealed class PropertyValueChangedActionAttribute : Attribute
    {
        public Action<string, ModelItem, object, bool> Action { get; set; }
    }
}
