// Stand-in for the application platform (workflow activity runtime).
namespace Valnonex.Workflows.Activities.Common.Data
{
    /// <summary>A localizable text used as a value.</summary>
    public class ResourceDescriptorObjectReference : ObjectReference
    {
        public ResourceDescriptor ResourceDescriptor { get; set; }

        public override string ToString() => ResourceDescriptor?.ToString();
    }
}
