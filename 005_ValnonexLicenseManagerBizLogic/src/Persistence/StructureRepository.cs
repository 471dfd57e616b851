namespace Valnonex.Pandora.Persistence
{
    using Valnonex.Pandora.Persistence.Contracts;

    /// <summary>
    /// The repository of the content structures (type PDRContentStructureType) this module registers;
    /// nothing here calls a member of it.
    /// </summary>
    public class StructureRepository : IStructureRepository
    {
    }
}
