// Stand-in for the application platform.
namespace Valnonex.Workflows.Activities.Common.Data
{
    public class ObjectAttributeReference
    {
    }
}
