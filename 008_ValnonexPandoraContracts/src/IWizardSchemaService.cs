using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Contracts
{
    /// <summary>
    /// Wizard that creates configuration items.
    /// </summary>
    public interface IWizardSchemaService
    {
        /// <summary>
        /// Create specified Configuration Item 
        /// </summary>
        /// <param name="wizardData">Configuration Item Wizard Data</param>
        /// <returns>SchemaObjectInfo object</returns>
        SchemaObjectInfo CreateConfigurationItemByWizard(WizardSchemaObjectInfo wizardData);
    }
}
