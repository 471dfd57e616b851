using System;
using System.Collections.Generic;
using Valnonex.Pandora.Contracts.ConfigurationProject;
using Valnonex.Pandora.Contracts.Export;
using Valnonex.Pandora.Persistence.Contracts.ConfigurationProject.Entities;
using Project = Valnonex.Pandora.Contracts.ConfigurationProject.ConfigurationProject;

namespace Valnonex.Pandora.Persistence.Contracts.ConfigurationProject
{
    /// <summary>Stored configuration projects (PDRConfigurationProjectType), their changes and conflict actions.</summary>
    public interface IConfigurationProjectRepository
    {
        Project GetProject(Guid projectObjectId);

        bool UserHasActiveProject(Guid userId);

        /// <summary>The project the user records into (null when none).</summary>
        Project GetActiveProject(Guid userId);

        /// <summary>Writes the project's changes (new, changed and removed ones), stamped with the user.</summary>
        void SaveChanges(Project project, Guid userId);

        /// <summary>Replaces the change rows of the record with the changes given, stamped with the user.</summary>
        void SyncProjectChangesWithProjectRecord(IEnumerable<IConfigurationProjectChange> changes, ConfigurationProjectRecord projectRecord, Guid userId);

        ExternalReference[] GetConflictActions(Guid projectObjectId);

        void UpdateConflictActions(Guid projectObjectId, ExternalReference[] actions);

        /// <summary>The base configuration item and object of the layout a template fragment belongs to.</summary>
        (string BaseCi, Guid Id) GetLayoutTypeFromTemplateFragmentId(Guid templateFragmentId);

        (string BaseCi, Guid Id) GetLayoutTypeFromTemplateView(Guid templateViewObjectId);

        (string BaseCi, Guid Id) GetLayoutTypeFromTemplate(Guid templateObjectId);
    }
}
