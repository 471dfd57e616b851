using Valnonex.Pandora.Contracts;

namespace Valnonex.Pandora.Persistence.Contracts
{
    /// <summary>Stored applications (PDRApplicationType).</summary>
    public interface IApplicationRepository
    {
        /// <summary>Every application, ordered by position.</summary>
        ApplicationItem[] Get();
    }
}
