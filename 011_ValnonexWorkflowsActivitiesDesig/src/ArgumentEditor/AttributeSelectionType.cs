/*
 * Two attribute selection modes: SchemaBrowser (0) and Asql (1).
 */
namespace Valnonex.Workflows.Activities.Design.ArgumentEditor
{
    internal enum AttributeSelectionType
    {
        SchemaBrowser = 0,
        Asql
    }
}
