/*
 * Names the ways a dataset can be shown; Grid is zero, the default.
 */
namespace Valnonex.Pandora.Contracts
{
    public enum DatasetViewType
    {
        Grid = 0,
        List = 1,
        Tile = 2,
        Calendar = 8,
        Board = 16,
    }
}
