/*
 * Describes a workflow change: both constructors set ArtifactType to Workflow, and the
 * parameterless one passes Guid.Empty as the id.
 */
using Valnonex.Pandora.Contracts.ConfigurationProject;
using System;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject.DataChanges
{
    public class ConfigurationProjectWorkflowChange : ConfigurationProjectChangeBase
    {
        public ConfigurationProjectWorkflowChange() : base(Guid.Empty)
        {
            ArtifactType = ConfigurationProjectChangeArtifactType.Workflow;
        }

        public ConfigurationProjectWorkflowChange(Guid id) : base(id)
        {
            ArtifactType = ConfigurationProjectChangeArtifactType.Workflow;
        }

        /// <summary>
        /// Identifier is ObjectId rendered as a Guid string.
        /// </summary>
        public override string Identifier => ObjectId.ToString();
    }
}
