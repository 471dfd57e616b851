/*
 * Contract for a single yes-or-no test of a string.
 */
namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.Common.StringMatching
{
    public interface IStringMatcher
    {
        bool IsMatch(string value);
    }
}
