/*
 * Represents one recorded configuration project change as a typed row of
 * PDRConfigurationProjectClassChange and serves it through IConfigurationProjectChange. Scalar
 * properties read and write the row's columns by name through the base Get and Set, while Creates
 * and DependsOn are sets held in memory on the object, not columns. The change is never virtual
 * and has no sub-changes, and its deleted state comes from the row state.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Valnonex.Pandora.Contracts.ConfigurationProject;

namespace Valnonex.Pandora.Persistence.Contracts.ConfigurationProject.Entities
{
    /// <summary>One recorded change of a configuration project (a row of class PDRConfigurationProjectClassChange).</summary>
    public class ConfigurationProjectChangeFragment : PandoraFragment, IConfigurationProjectChange
    {
        /// <summary>
        /// The base constructor receives the class name, which ties this fragment to rows of that
        /// class.
        /// </summary>
        public ConfigurationProjectChangeFragment() : base("PDRConfigurationProjectClassChange")
        {
        }

        public int ArtifactType { get => Get<int>("ArtifactType"); set => Set("ArtifactType", value); }
        public string Descriptor { get => Get<string>("Descriptor"); set => Set("Descriptor", value); }
        public string SchemaName { get => Get<string>("SchemaName"); set => Set("SchemaName", value); }
        public Guid? ObjectId { get => Get<Guid?>("ObjectId"); set => Set("ObjectId", value); }
        public string ObjectIds { get => Get<string>("ObjectIds"); set => Set("ObjectIds", value); }
        public string ObjectName { get => Get<string>("ObjectName"); set => Set("ObjectName", value); }
        public int Operation { get => Get<int>("Operation"); set => Set("Operation", value); }
        public DateTime Date { get => Get<DateTime>("Date"); set => Set("Date", value); }
        public Guid ChangedBy { get => Get<Guid>("ChangedBy"); set => Set("ChangedBy", value); }
        public string Data { get => Get<string>("Data"); set => Set("Data", value); }
        public int? MajorPackageVersion { get => Get<int?>("MajorPackageVersion"); set => Set("MajorPackageVersion", value); }
        public int? MinorPackageVersion { get => Get<int?>("MinorPackageVersion"); set => Set("MinorPackageVersion", value); }
        public int? SchemaScriptBuild { get => Get<int?>("SchemaScriptBuild"); set => Set("SchemaScriptBuild", value); }
        public int? SchemaScriptMajor { get => Get<int?>("SchemaScriptMajor"); set => Set("SchemaScriptMajor", value); }
        public int? SchemaScriptMinor { get => Get<int?>("SchemaScriptMinor"); set => Set("SchemaScriptMinor", value); }
        public string SchemaScriptName { get => Get<string>("SchemaScriptName"); set => Set("SchemaScriptName", value); }
        public string SchemaScriptType { get => Get<string>("SchemaScriptType"); set => Set("SchemaScriptType", value); }
        public bool FullExport { get => Get<bool>("FullExport"); set => Set("FullExport", value); }
        public bool AlwaysFullImport { get => Get<bool>("AlwaysFullImport"); set => Set("AlwaysFullImport", value); }

        /// <summary>True for a row removed from the project but not yet saved.</summary>
        public bool IsDeleted => RowState == DataRowState.Deleted;

        /// <summary>
        /// Each fragment gets its own empty sets at construction; being HashSets, adding an equal
        /// descriptor twice keeps one entry, as judged by ChangeObjectDescriptor's equality.
        /// </summary>
        public HashSet<ChangeObjectDescriptor> Creates { get; } = new HashSet<ChangeObjectDescriptor>();
        public HashSet<ChangeObjectDescriptor> DependsOn { get; } = new HashSet<ChangeObjectDescriptor>();

        /// <summary>A stored change gets its ID from its row; a new ID is written into the row.</summary>
        public void SetNewID(Guid newId) => Set("ID", newId);

        /// <summary>
        /// Constant false for every instance; nothing in the row can change it.
        /// </summary>
        public bool IsVirtual => false;

        /// <summary>
        /// Returns the shared empty array on each read, so callers can enumerate it without a null
        /// check and find no items.
        /// </summary>
        public IEnumerable<IConfigurationProjectChange> SubChange => Array.Empty<IConfigurationProjectChange>();
    }
}
