using System.Activities.Presentation.Metadata;

namespace Valnonex.Workflows.Activities.Design.Metadata
{
    /// <summary>
    /// Abstract class for the data object metadata objects
    /// </summary>
    public abstract class DataObjectMetaData<T> : ActivityMetadata<T>
    {
    }
}
