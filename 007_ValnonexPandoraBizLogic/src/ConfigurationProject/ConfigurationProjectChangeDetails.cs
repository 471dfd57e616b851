/*
 * Describes one sub-change of a configuration project change, keyed by its Data text beneath an
 * optional parent, and builds the matching uninstall change from an install change.
 * GetUninstallChangesFromInstallChanges runs a sequence through GetUninstallChange and drops the
 * nulls it returns for anything that is not an insert.
 */
using Valnonex.Pandora.BizLogic.ConfigurationProject.Internal;
using Valnonex.Pandora.Contracts.ConfigurationProject;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject
{
   public class ConfigurationProjectChangeDetails : ConfigurationProjectChangeBase
    {
        public virtual ConfigurationProjectChangeAffectedArtifactType AffectedArtifactType { get; set; }
        public ConfigurationProjectChangeOperationDetails? OperationDetails { get; set; }
        public string Data { get; set; }

        public override string Identifier
        {
            // Builds a pipe-separated path up the parent chain. With a parent whose Identifier is
            // "A" and Data "x", the result is "A|x". With no parent, the result is just Data.
            get { return (Parent != null ? Parent.Identifier + "|" : "") + Data; }
        }

        public override bool CanBeCompacted { get { return true; } }

        /// <summary>
        /// Starts with an empty Guid id. Callers such as GetUninstallChange set the real id
        /// afterwards through SetNewID.
        /// </summary>
        public ConfigurationProjectChangeDetails() : base(Guid.Empty)
        {
        }

        public static IEnumerable<ConfigurationProjectChangeDetails> GetUninstallChangesFromInstallChanges(IEnumerable<ConfigurationProjectChangeDetails> changes)
        {
            // This is a lazy LINQ query, so the uninstall changes are built each time the result
            // is enumerated, not when this method is called.
            return changes.Select(c => c.GetUninstallChange()).Where(c => c != null);
        }

        public virtual ConfigurationProjectChangeDetails GetUninstallChange()
        {
            // Only inserted artifacts have something to remove, so updates and deletes give null.
            if (Operation != ConfigurationProjectChangeOperation.Insert)
                return null;

            var change = new ConfigurationProjectChangeDetails()
            {
                AffectedArtifactType = AffectedArtifactType,
                AlwaysFullImport = AlwaysFullImport,
                ArtifactType = ArtifactType,
                ChangedBy = ChangedBy,
                Data = Data,
                Date = Date,
                FullExport = FullExport,
                MajorPackageVersion = MajorPackageVersion,
                MinorPackageVersion = MinorPackageVersion,
                ObjectId = ObjectId,
                OperationDetails = OperationDetails,
                Operation = ConfigurationProjectChangeOperation.Delete,
                ObjectName = ObjectName,
                Parent = Parent,
                SchemaName = SchemaName,
                SchemaScriptBuild = SchemaScriptBuild,
                SchemaScriptMajor = SchemaScriptMajor,
                SchemaScriptMinor = SchemaScriptMinor,
                SchemaScriptName = SchemaScriptName,
                SchemaScriptType = SchemaScriptType
            };
            // The delete keeps the insert's id, so an install change and its uninstall counterpart
            // share one identity.
            change.SetNewID(Id);
            return change;
        }
    }
}
