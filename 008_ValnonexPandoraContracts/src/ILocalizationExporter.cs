using Valnonex.Pandora.Contracts.Entity;
using Valnonex.Pandora.Contracts.Export;
using Valnonex.Pandora.Contracts.Internationalization;

namespace Valnonex.Pandora.Contracts
{
    /// <summary>
    /// Localization exporter.
    /// </summary>
    public interface ILocalizationExporter
    {
        /// <summary>
        /// Export the specified text item.
        /// </summary>
        /// <returns>The export.</returns>
        /// <param name="localizationItemResult">Text item.</param>
        ExportResult Export(LocalizationItemResult localizationItemResult);
    }
}
