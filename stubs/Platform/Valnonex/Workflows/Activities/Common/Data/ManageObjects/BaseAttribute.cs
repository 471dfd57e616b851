// Stand-in for the application platform (workflow activity runtime).
namespace Valnonex.Workflows.Activities.Common.Data.ManageObjects
{
    /// <summary>A configured attribute of an object or fragment and what to do with it.</summary>
    public abstract class BaseAttribute
    {
        public string Name { get; set; }
        public AttributeOperation Operation { get; set; }
    }
}
