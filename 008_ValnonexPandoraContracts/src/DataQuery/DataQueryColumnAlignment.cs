/*
 * Three column alignments: Left at 0 as the default, Center at 1 and Right at 2.
 */
namespace Valnonex.Pandora.Contracts.DataQuery
{
    public enum DataQueryColumnAlignment
    {
        Left = 0,
        Center = 1,
        Right = 2
    }
}
