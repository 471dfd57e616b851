// Stand-in for the application platform (workflow designer extension base).
using System;
using System.Activities.Presentation;
namespace Valnonex.Workflows.Activities.Common.Features
{
    /// <summary>
    /// A designer feature attached to an activity type; the designer initialises it with its
    /// editing context once the type is first shown.
    /// </summary>
    public abstract class Feature
    {
        public Type TargetType { get; private set; }

        public EditingContext EditingContext { get; private set; }

        public void Initialize(EditingContext editingContext, Type targetType)
        {
            EditingContext = editingContext;
            TargetType = targetType;
            InitializeInternal();
        }

        protected abstract void InitializeInternal();
    }
}
