using Valnonex.Pandora.Contracts.ConfigurationProject.Layout;
using System;
using System.Collections.Generic;

namespace Valnonex.Pandora.Contracts.ConfigurationProject
{
    /// <summary>
    /// ConfigurationProject service
    /// </summary>
    public interface IConfigurationProjectService
    {
        /// <summary>
        /// Turns on track mode
        /// </summary>
        /// <param name="projectId">Run track mode with opened customization</param>
        void StartRecording(Guid projectId);

        /// <summary>
        /// Turns off track mode
        /// </summary>
        void StopRecording(Guid projectId);

        /// <summary>
        /// Validates project
        /// </summary>
        /// <param name="changes">Changes</param>
        /// <returns>Validation result</returns>
        ConfigurationProjectValidationResult ValidateChanges(ConfigurationProjectChange[] changes);

        /// <summary>
        /// Generate new package and setup file name
        /// </summary>
        /// <param name="projectObjectId">Project id</param>
        /// <param name="request">Package generation parameters</param>
        /// <param name="fileName">Package file name</param>
        /// <returns>Package data</returns>
        byte[] GeneratePackage(Guid projectObjectId, ConfigurationProjectExportPackageRequest request, out string fileName);

        /// <summary>
        /// Generate new package and setup file name
        /// </summary>
        /// <param name="projectObjectId">Project id</param>
        /// <param name="payload">Package generation parameters</param>
        /// <param name="fileName">Package file name</param>
        /// <returns>Package data</returns>
        byte[] GeneratePackage(Guid projectObjectId, ConfigurationProjectExportPackagePayload payload, out string fileName);

        /// <summary>
        /// Returns LayoutObjectProperty array for ConfigurationItem by name.
        /// </summary>
        /// <param name="ciName">ConfigurationItem Name.</param>
        LayoutObjectProperty[] GetLayoutObjectProperties(string ciName);

        /// <summary>
        /// Proceeds order
        /// </summary>
        /// <param name="preserveExportedOrder">True - does not check exported changes, False - will change order for all changes</param>
        /// <param name="configurationProjectId">Configuration project id</param>
        /// <param name="saveChanges">True - automatically persist changes, False - returns changes information without saving new changes order</param>
        ChangeOrderDetails[] OrderChanges(Guid configurationProjectId, bool preserveExportedOrder, bool saveChanges);

        /// <summary>
        /// Sets order in ConfigurationProject
        /// </summary>
        /// <param name="configurationProjectId">Configuration project id</param>
        /// <param name="orderData">New order</param>
        void SetChangesOrder(Guid configurationProjectId, ChangeOrderData[] orderData);

        /// <summary>
        /// Returns conflicting external references of the project
        /// </summary>
        /// <param name="projectObjectId">Project id</param>
        IEnumerable<Export.ExternalReference> GetConflicts(Guid projectObjectId);
    }
}
