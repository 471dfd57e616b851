/*
 * Input that describes a schema object: names, protection level, icon, role lists for full and
 * read-only access, main class and included data definitions.
 */
using Valnonex.Persistence.Contracts;
using System;

namespace Valnonex.Pandora.Contracts
{
    public class WizardSchemaObjectInfo
    {
        public string InternalName { get; set; }

        public string DisplayName { get; set; }

        public ProtectionLevel ProtectionLevel { get; set; }

        public string Description { get; set; }

        public bool IsSimpleCI { get; set; }

        public string Icon { get; set; }

        public string[] FullAccessRoles { get; set; }

        public string[] ReadOnlyAccessRoles { get; set; }

        public string MainClass { get; set; }

        /// <summary>
        /// IncludedDataDefinitions is one string, not an array.
        /// </summary>
        public string IncludedDataDefinitions { get; set; }

        /// <summary>
        /// CreateNewDataDefinition and NewDataDefinition are separate members, and nothing here
        /// ties the flag to whether NewDataDefinition is set.
        /// </summary>
        public bool CreateNewDataDefinition { get; set; }

        public WizardDataDefinitionInfo NewDataDefinition { get; set; }

        public bool AddMainDataDefinition { get; set; }

        public Guid CustomFormForService { get; set; }

    }
}
