/*
 * Declares adding a workspace filter to a where condition string, either for a ddName with an
 * optional relation name or for a ciName, and returning a string.
 */
namespace Valnonex.Pandora.Contracts.Workspace
{
    public interface IWorkspaceFilterService
    {
        string AddWorkspaceFilter(string whereCondition, string ddName, string relationName = null);
        string AddWorkspaceFilterForCi(string whereCondition, string ciName);
    }
}
