namespace Valnonex.Pandora.Persistence.Contracts
{
    /// <summary>
    /// The content structures (type PDRContentStructureType); registered by this module, no member called.
    /// </summary>
    public interface IStructureRepository
    {
    }
}
