// Stand-in for the application platform: a record whose transfer form renames or reshapes values, and how to undo that.
using System.Collections.Generic;

namespace Valnonex.Persistence.Contracts
{
    public interface ITransformable
    {
        IList<IDataTransformation> Transformations { get; }
    }
}
