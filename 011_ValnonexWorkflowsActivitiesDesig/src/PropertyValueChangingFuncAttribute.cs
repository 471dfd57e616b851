/*
 * Marks a property, at most once and not inherited, with a delegate that takes a string, a
 * ModelItem and an object and returns a bool.
 */
using System;
using System.Activities.Presentation.Model;

namespace Valnonex.Workflows.Activities.Design
{
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    public sealed class PropertyValueChangingFuncAttribute : Attribute
    {
        public Func<string, ModelItem, object, bool> Func { get; set; }
    }
}
