// Stand-in for the application platform.
namespace Valnonex.Workflows.Activities.Common.Data.ManageObjects
{
    public enum Cardinality
    {
        Unknown,
        Reference,
        ReferenceMulti,
        Title,
        TitleMulti,
    }
}
