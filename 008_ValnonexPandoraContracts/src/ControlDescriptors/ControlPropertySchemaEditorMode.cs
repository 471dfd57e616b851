/*
 * Two schema editor modes; numbering starts at 1, so Classes is 2 and 0 names no member.
 */
namespace Valnonex.Pandora.Contracts.ControlDescriptors
{
    public enum ControlPropertySchemaEditorMode
    {
        Types = 1,
        Classes
    }
}
