// Client-side copy of the service repository data contract (the designer calls the service remotely).
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Valnonex.ServiceRepository.Contracts.DataContracts
{
    /// <summary>The pending localized strings of a workflow component version.</summary>
    public class XamlComponentVersionLocalizedResourceSet
    {
        public LocalizedResourceList VersionLocalizedStrings { get; set; } = new LocalizedResourceList();
    }

    public class LocalizedResourceList : Collection<LocalizedResource<StringResource, StringResourceLocalization>>
    {
        /// <summary>Adds a resource with the given texts (none when null).</summary>
        public void Add(StringResource entity, IEnumerable<ResourceLocalization<StringResourceLocalization>> localizations)
        {
            var resource = new LocalizedResource<StringResource, StringResourceLocalization> { Entity = entity };
            if (localizations != null)
                foreach (var localization in localizations)
                    resource.ResourceLocalizations.Add(localization);
            Add(resource);
        }
    }
}
