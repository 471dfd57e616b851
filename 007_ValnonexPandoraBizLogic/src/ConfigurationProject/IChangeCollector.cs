using System.Collections.Generic;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject
{
    /// <summary>Turns recorded changes into configuration project changes.</summary>
    public interface IChangeCollector
    {
        /// <summary>Builds the changes (against the project given, when one is).</summary>
        void Collect(Valnonex.Pandora.Contracts.ConfigurationProject.ConfigurationProject project = null);

        /// <summary>The changes the last <see cref="Collect"/> built.</summary>
        IList<ConfigurationProjectChangeBase> GetChanges();
    }
}
