using System;
using System.Linq;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence.Contracts.ConfigurationProject.Entities
{
    /// <summary>Stored object of the data layer; its fragments are the rows of its classes.</summary>
    public class ConfigurationProjectRecord : PandoraRecord
    {
        public ConfigurationProjectFragment ConfigurationProjectBase => Adapter?.GetFragment<ConfigurationProjectFragment>();

        /// <summary>The recorded changes (rows of PDRConfigurationProjectClassChange).</summary>
        public ConfigurationProjectChangeFragment[] Items => FragmentsOf<ConfigurationProjectChangeFragment>();

        /// <summary>The files the project's package carries (rows of PDRConfigurationProjectClassFile).</summary>
        public ConfigurationProjectFileFragment[] Files => FragmentsOf<ConfigurationProjectFileFragment>();
    }

    /// <summary>Row of class PDRConfigurationProjectClassFile: a file (or mask) under one of the package file folders.</summary>
    public class ConfigurationProjectFileFragment : PandoraFragment
    {
        public ConfigurationProjectFileFragment() : base("PDRConfigurationProjectClassFile")
        {
        }

        public int FileFolder
        {
            get => Get<int>("FileFolder");
            set => Set("FileFolder", value);
        }

        public string FilePath
        {
            get => Get<string>("FilePath");
            set => Set("FilePath", value);
        }

        public bool IsDeleted
        {
            get => Get<bool>("IsDeleted");
            set => Set("IsDeleted", value);
        }
    }

    /// <summary>Row of class PDRConfigurationProjectClassBase.</summary>
    public class ConfigurationProjectFragment : PandoraFragment
    {
        public ConfigurationProjectFragment() : base("PDRConfigurationProjectClassBase")
        {
        }

        public string Name
        {
            get => Get<string>("Name");
            set => Set("Name", value);
        }

        public Guid Owner
        {
            get => Get<Guid>("Owner");
            set => Set("Owner", value);
        }

        public DateTime CreatedDate
        {
            get => Get<DateTime>("CreatedDate");
            set => Set("CreatedDate", value);
        }

        public DateTime LastUpdateDate
        {
            get => Get<DateTime>("LastUpdateDate");
            set => Set("LastUpdateDate", value);
        }

        public string ExternalReferenceResolution
        {
            get => Get<string>("ExternalReferenceResolution");
            set => Set("ExternalReferenceResolution", value);
        }
    }
}
