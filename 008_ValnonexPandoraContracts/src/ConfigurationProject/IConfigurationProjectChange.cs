using System;
using System.Collections.Generic;

namespace Valnonex.Pandora.Contracts.ConfigurationProject
{
    /// <summary>
    /// One recorded change in a configuration project with its dependencies and package version.
    /// </summary>
    public interface IConfigurationProjectChange
    {
        /// <summary>
        /// With what kind of artifact change brings
        /// </summary>
        int ArtifactType { get; set; }

        /// <summary>
        /// Although the interface has Descriptor property which can contains data about change,
        /// but not every change realization needs it to be filled. Instead each realization has "..Descriptor" 
        /// property which contains it's local descriptor object which can provide additional info about change
        /// </summary>
        string Descriptor { get; set; }

        /// <summary>
        /// Name of the schema the change belongs to.
        /// </summary>
        string SchemaName { get; set; }

        /// <summary>
        /// Id of object which changed
        /// </summary>
        Guid? ObjectId { get; set; }

        /// <summary>
        /// String of ids which changed if single objectId is not enough
        /// </summary>
        string ObjectIds { get; set; }

        /// <summary>
        /// Object name which changed to show nice messages in logs
        /// </summary>
        string ObjectName { get; set; }

        /// <summary>
        /// With what kind of change the operation was made(add/modify/delete)
        /// </summary>
        int Operation { get; set; }

        /// <summary>
        /// When the change was made
        /// </summary>
        DateTime Date { get; set; }

        /// <summary>
        /// Id of change entry
        /// </summary>
        Guid Id { get; }

        /// <summary>
        /// Who made a change
        /// </summary>
        Guid ChangedBy { get; set; }

        /// <summary>
        /// Major version of the change
        /// </summary>
        int? MajorPackageVersion { get; set; }

        /// <summary>
        /// Minor version of the change
        /// </summary>
        int? MinorPackageVersion { get; set; }

        /// <summary>
        /// Build of the change
        /// </summary>
        int? SchemaScriptBuild { get; set; }

        /// <summary>
        /// Minor version of the change
        /// </summary>
        int? SchemaScriptMajor { get; set; }

        /// <summary>
        /// Minor version of the change
        /// </summary>
        int? SchemaScriptMinor { get; set; }

        /// <summary>
        /// Name of the change
        /// </summary>
        string SchemaScriptName { get; set; }

        /// <summary>
        /// Script execution type (Beginning, End, etc)
        /// </summary>
        string SchemaScriptType { get; set; }

        /// <summary>
        /// Defines whether full export will be made for change or not
        /// </summary>
        bool FullExport { get; set; }

        /// <summary>
        /// Defines whether the import will be always full or not.
        /// This option only makes sense for CI changes because import of all other changes is allways full by default
        /// </summary>
        bool AlwaysFullImport { get; set; }

        /// <summary>
        /// Defines which objects by ID the change creates (e.g. CI creates new Ticket type with TicketID that it currently exports into dependency list, because a change can have multiple such objects)
        /// </summary>
        HashSet<ChangeObjectDescriptor> Creates { get; }

        /// <summary>
        /// An info about what kind of object the change depends on (e.g. CI can have 3 change objects that reference 3 tickets that it depends on but they are differentiated only on descriptor level)
        /// </summary>
        HashSet<ChangeObjectDescriptor> DependsOn { get; }

        /// <summary>
        /// Sets new change id
        /// </summary>
        /// <param name="newId">New id</param>
        void SetNewID(Guid newId);

        /// <summary>
        /// If change contains another changes(for example, Import changes may consist of Layout, Template, Filter etc changes) this collection will not be 0 lenght(or null)
        /// </summary>
        bool IsVirtual { get; }
        /// <summary>
        /// The contained changes of a virtual change.
        /// </summary>
        IEnumerable<IConfigurationProjectChange> SubChange { get; }
    }
}
