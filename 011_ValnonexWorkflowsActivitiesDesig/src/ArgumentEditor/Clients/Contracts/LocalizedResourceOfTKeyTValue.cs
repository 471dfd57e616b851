// Client-side copy of the service repository data contract (the designer calls the service remotely).
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Valnonex.ServiceRepository.Contracts.DataContracts
{
    /// <summary>A resource (Entity) together with its texts per language.</summary>
    public class LocalizedResource<TEntity, TLocalization>
    {
        public TEntity Entity { get; set; }

        public ResourceLocalizationCollection<TLocalization> ResourceLocalizations { get; set; } = new ResourceLocalizationCollection<TLocalization>();
    }

    /// <summary>One language's text of a resource.</summary>
    public class ResourceLocalization<TLocalization>
    {
        public int Culture { get; set; }

        public TLocalization Localization { get; set; }
    }

    /// <summary>The texts of a resource per language; SupportedCultures lists the languages present.</summary>
    public class ResourceLocalizationCollection<TLocalization> : Collection<ResourceLocalization<TLocalization>>
    {
        public int[] SupportedCultures => this.Select(item => item.Culture).ToArray();
    }
}
