/*
 * Flat, settable copy of a configuration project change, with a parameterless constructor and one
 * that copies from an IConfigurationProjectChange.
 */
using System;

namespace Valnonex.Pandora.Contracts.ConfigurationProject
{
    public class ConfigurationProjectChange
    {
        public ConfigurationProjectChange()
        {
        }

        /// <summary>
        /// Maps Descriptor to Data, ArtifactType to Type and ObjectId to Id, and copies the other
        /// fields under the same names. DisplayName is not copied and stays null, and change must
        /// not be null.
        /// </summary>
        public ConfigurationProjectChange(IConfigurationProjectChange change)
        {
            Operation = change.Operation;
            SchemaName = change.SchemaName;
            Data = change.Descriptor;
            Type = change.ArtifactType;
            Id = change.ObjectId;
            Date = change.Date;
            ChangedBy = change.ChangedBy;
            FullExport = change.FullExport;
            AlwaysFullImport = change.AlwaysFullImport;
            ObjectIds = change.ObjectIds;
        }

        public string SchemaName { get; set; }
        public string DisplayName { get; set; }
        public int Operation { get; set; }
        public int Type { get; set; }
        public string Data { get; set; }
        public Guid? Id { get; set; }
        public DateTime? Date { get; set; }
        public Guid? ChangedBy { get; set; }

        public bool FullExport { get; set; }
        public bool AlwaysFullImport { get; set; }
        public string ObjectIds { get; set; }
    }
}
