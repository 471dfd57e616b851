/*
 * Gathers the Xaml components named by id into one RepositoryPackage for export, together with
 * every non-system dependency and the categories they sit in. Build starts BuildInternal, which
 * loads each component. BuildXamlComponent adapts the component and attaches its released
 * version's localized strings and visual group. It then walks up the category parents through
 * BuildCategory and recurses into BuildInternal for the released version's dependencies. The same
 * package instance is passed through the whole recursion and is the only shared state. Each item
 * is added before recursing, so an id that is already in the package stops a cycle.
 */
using System;
using Valnonex.Common;
using Valnonex.Common.DomainModel;
using Valnonex.ServiceRepository.BizLogic.Components.Repositories;
using Valnonex.ServiceRepository.BizLogic.Persistence;
using Valnonex.ServiceRepository.Contracts.DataContracts;
using Valnonex.ServiceRepository.Contracts.ServiceContracts;
using Valnonex.ServiceRepository.Contracts.Settings;

namespace Valnonex.ServiceRepository.BizLogic.Components
{
    public class ExportRepositoryPackageBuilder
    {
        private readonly ILog _log = LoggerManager.GetLog();

        public IXamlComponentRepository XamlRepository { get; set; }
        public IRepositoryManagementService ManagementService { get; set; }
        public IGlobalConfiguration GlobalConfiguration { get; set; }
        protected ITypeAdapter Adapter { get; set; }

        public ExportRepositoryPackageBuilder(IXamlComponentRepository xamlRepository, IRepositoryManagementService managementService, IGlobalConfiguration globalConfiguration)
        {
            XamlRepository = xamlRepository;
            Adapter = TypeAdapterFactory.CreateAdapter();
            ManagementService = managementService;
            GlobalConfiguration = globalConfiguration;
        }

        public RepositoryPackage Build(Guid[] componentIds)
        {
            return BuildInternal(componentIds);
        }

        /// <summary>
        /// Passing an existing package lets recursive calls append to it, and a null package starts
        /// a fresh one. Ids that resolve to no record, or to a system component, are skipped
        /// without error.
        /// </summary>
        public RepositoryPackage BuildInternal(Guid[] componentIds, RepositoryPackage package = null)
        {
            _log.Debug("Start Building package for: '{0}'", string.Join("','", componentIds));
            try
            {
                package = package ?? new RepositoryPackage();
                foreach (var id in componentIds)
                {
                    var component = XamlRepository.Get(id);
                    if (component != null && component.IsSystem == false)
                    {
                        BuildXamlComponent(package, component);
                    }                   
                }
                _log.Debug("Package data has been generated for: '{0}'", string.Join("','", componentIds));
                return package;
            }
            catch(Exception ex)
            {
                _log.Error("Error occurred while generating package for: '{0}'. {1}", string.Join("','", componentIds), ex);
                // Rethrowing keeps the original stack. Because dependencies recurse through this
                // method, one failure is logged once at each nesting level.
                throw;
            }
        }


        protected virtual void BuildXamlComponent(RepositoryPackage package, XamlComponentRecord c)
        {
            // Deduplicates by Id, so a dependency shared by two components, or a cycle, is
            // exported only once.
            if (!package.XamlComponents.Exists(comp => comp.Id == c.Id))
            {
                _log.Debug("Adding Xaml component {0} to package", c.Name);
                // Only the released version is exported, so a component that has never been
                // released aborts the whole build with a localized ComponentException.
                if(c.ReleasedVersionId == Guid.Empty)
                {
                    throw new ComponentException()
                    {
                        ComponentId = c.Id,
                        ComponentName = c.Name,
                        Details = LocalizationHelper.GetResourceString(typeof(ExportRepositoryPackageBuilder), "CannotExport.NoReleasedVersion")
                    };
                }

                var dataComponent = Adapter.Adapt<XamlComponentRecord, ExportXamlComponentInfo>(c);
                // The resource set is created for the configured SupportedCultures, which are the
                // merged mail and portal cultures.
                dataComponent.Resources = new XamlComponentVersionLocalizedResourceSet(GlobalConfiguration.SupportedCultures);

                foreach (var resource in XamlRepository.GetVersionLocalizedStrings(c.ReleasedVersionId))
                {
                    dataComponent.Resources.VersionLocalizedStrings.Add(resource.Entity, resource.ResourceLocalizations);
                }

                dataComponent.VisualGroupInfo = XamlRepository.GetComponentVersionVisualGroup(c.ReleasedVersionId);
                package.XamlComponents.Add(dataComponent);
                RepositoryCategory category = ManagementService.GetCategory(c.CategoryId);
                BuildCategory(package, category);
                // Dependencies are looked up for the released version id, which matches the
                // content that was just exported.
                BuildInternal(XamlRepository.GetDependencies(c.Id, c.ReleasedVersionId), package);
                _log.Debug("Xaml component {0} was added to package", c.Name);
            }
        }

        protected virtual void BuildCategory(RepositoryPackage package, RepositoryCategory c)
        {
            if (!package.Categories.Exists(cat => cat.Id == c.Id))
            {
                _log.Debug("Adding category {0} to package", c.Name);
                package.Categories.Add(Adapter.Adapt<RepositoryCategory, ExportRepositoryCategoryInfo>(c));
                // An empty Parent marks a root category. Otherwise the chain is walked upward, so
                // every ancestor of a used category also lands in the package.
                if (c.Parent != Guid.Empty)
                {
                    BuildCategory(package, ManagementService.GetCategory(c.Parent));
                }
                _log.Debug("category {0} was added to package", c.Name);
            }
        }
    }
}
