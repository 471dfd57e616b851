// Stand-in for the application platform: the objects and types a generic action was started on.
using System;
using System.Collections.Generic;

namespace talnerex.SPS.BizLayer.Client.Tasks.Contexts
{
    public class GenericContext
    {
        public GenericContext(IList<Guid> selectedTypes, IList<Guid> selectedObjects)
        {
            SelectedTypes = selectedTypes ?? new List<Guid>();
            SelectedObjects = selectedObjects ?? new List<Guid>();
        }

        public IList<Guid> SelectedTypes { get; }

        public IList<Guid> SelectedObjects { get; }
    }
}
