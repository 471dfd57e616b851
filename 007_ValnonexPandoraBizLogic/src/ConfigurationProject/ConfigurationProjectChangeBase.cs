/*
 * Holds one configuration project change: its identity, schema script version fields, object
 * references and an ordered list of detail sub-changes, each pointing back to this change through
 * Parent. The interface members Descriptor, ArtifactType and Operation are implemented explicitly.
 * The public ArtifactType and Operation properties cast to and from the int storage behind the
 * interface. Reading Descriptor serializes GetJsonData to JSON; writing it passes the string to
 * GenerateSubChanges, which does nothing here and is meant for subclasses to override and rebuild
 * sub-changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valnonex.Common.Json;
using Valnonex.Pandora.Contracts.ConfigurationProject;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject
{
    public class ConfigurationProjectChangeBase : IConfigurationProjectChange
    {
        /// <summary>
        /// Exposed only as IEnumerable, so adding and removing go through AddSubChange,
        /// MergeSubChange and RemoveSubChange, which keep each sub-change's Parent in step with
        /// this list.
        /// </summary>
        private readonly List<ConfigurationProjectChangeDetails> _subChange = new List<ConfigurationProjectChangeDetails>();
        public IEnumerable<ConfigurationProjectChangeDetails> SubChange => _subChange;

        public HashSet<ChangeObjectDescriptor> Creates { get; } = new HashSet<ChangeObjectDescriptor>();
        public HashSet<ChangeObjectDescriptor> DependsOn { get; } = new HashSet<ChangeObjectDescriptor>();
        public ConfigurationProjectChangeBase Parent { get; set; }
        public int? MajorPackageVersion { get; set; }
        public int? MinorPackageVersion { get; set; }
        public virtual bool IsVirtual => false;


        /// <summary>
        /// Date starts as the current UTC time at construction; callers may overwrite it through
        /// the public setter.
        /// </summary>
        protected ConfigurationProjectChangeBase(Guid id)
        {
            Id = id;

            Date = DateTime.UtcNow;
        }

        string IConfigurationProjectChange.Descriptor
        {
            // The null-conditional means a change whose GetJsonData is null, as in this base
            // class, reports a null descriptor rather than a JSON "null".
            get => GetJsonData?.ToJson();
            set => GenerateSubChanges(value);
        }

        protected virtual void GenerateSubChanges(string value)
        {
        }

        public virtual object GetJsonData => null;

        /// <summary>
        /// Raw int storage for the typed ArtifactType property further down, which only casts in
        /// each direction.
        /// </summary>
        int IConfigurationProjectChange.ArtifactType { get; set; }
        public string SchemaName { get; set; }
        public Guid? ObjectId { get; set; }
        public string ObjectIds { get; set; }

        /// <summary>
        /// ObjectIds, a comma-separated list, wins over ObjectId whenever it is not blank. For
        /// example "a, junk, ,b" yields the two parsed Guids a and b, because unparseable and empty
        /// entries are dropped. If ObjectIds is non-blank but nothing in it parses, an empty array
        /// comes back and ObjectId is not consulted.
        /// </summary>
        public Guid[] Objects
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(ObjectIds))
                    return ObjectIds.Split(new [] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                        .Select(s =>
                        {
                            Guid id;
                            return Guid.TryParse(s.Trim(), out id) ? id : Guid.Empty;
                        })
                        .Where(g => g != Guid.Empty)
                        .ToArray();

                return ObjectId.HasValue && ObjectId != Guid.Empty ? new[] { ObjectId.Value } : new Guid[0];
            }
        }
        public string ObjectName { get; set; }
        int IConfigurationProjectChange.Operation { get; set; }
        public DateTime Date { get; set; }
        public Guid ChangedBy { get; set; }
        public Guid Id { get; private set; }
        public Guid[] DataItems { get; set; }

        /// <summary>
        /// Id has a private setter, so this method is the only way to change it after construction.
        /// </summary>
        public void SetNewID(Guid newId) => Id = newId;
        
        public int? SchemaScriptBuild { get; set; }
        public int? SchemaScriptMajor { get; set; }
        public int? SchemaScriptMinor { get; set; }
        public string SchemaScriptName { get; set; }
        public string SchemaScriptType { get; set; }
        public bool FullExport { get; set; }
        public bool AlwaysFullImport { get; set; }
        public string SkipCondition { get; set; }

        public void AddSubChange(ConfigurationProjectChangeDetails subChange)
        {
            _subChange.Add(subChange);
            subChange.Parent = this;
        }

        public void MergeSubChange(ConfigurationProjectChangeDetails subChange)
        {
            // Matches on equal Operation, Data and AffectedArtifactType. On a match only the
            // DataItems are unioned, with null treated as empty and duplicates removed. The
            // incoming sub-change is then neither stored nor given a Parent.
            var subChangeToMergeWith = _subChange.FirstOrDefault(c => c.Operation == subChange.Operation && c.Data == subChange.Data && c.AffectedArtifactType == subChange.AffectedArtifactType);
            if (subChangeToMergeWith != null)
            {
                subChangeToMergeWith.DataItems = (subChangeToMergeWith.DataItems ?? Array.Empty<Guid>()).Union(subChange.DataItems ?? Array.Empty<Guid>()).ToArray();
            }
            else
            {
                _subChange.Add(subChange);
                subChange.Parent = this;
            }
        }

        public void AddSubChanges(IEnumerable<ConfigurationProjectChangeDetails> subChanges)
        {
            foreach (var subChange in subChanges)
            {
                AddSubChange(subChange);
            }
        }

        public void RemoveSubChange(ConfigurationProjectChangeDetails subChange)
        {
            _subChange.Remove(subChange);
            // Parent is cleared even when the sub-change was not in this list.
            subChange.Parent = null;
        }

        public ConfigurationProjectChangeArtifactType ArtifactType { get => (ConfigurationProjectChangeArtifactType)((IConfigurationProjectChange)this).ArtifactType; set => ((IConfigurationProjectChange)this).ArtifactType = (int)value; }

        public ConfigurationProjectChangeOperation Operation { get => (ConfigurationProjectChangeOperation)((IConfigurationProjectChange)this).Operation; set => ((IConfigurationProjectChange)this).Operation = (int)value; }

        /// <summary>
        /// False only for a Delete that carries no sub-changes; every other operation counts as
        /// content.
        /// </summary>
        public bool HasContent => Operation != ConfigurationProjectChangeOperation.Delete || SubChange.Any();

        public virtual string Identifier => SchemaName;

        public virtual bool CanBeCompacted => true;

        /// <summary>
        /// Returns an array snapshot, so callers iterating it are unaffected by later Add or Remove
        /// calls.
        /// </summary>
        IEnumerable<IConfigurationProjectChange> IConfigurationProjectChange.SubChange => SubChange.ToArray();
    }
}
