/*
 * Runs after a DbRecord is saved to refresh process-wide state: it reloads the global
 * configuration settings, tells the data engine which cultures to load, and clears the DI
 * resolution cache.
 */
using System.Linq;
using talnerex.SPS.DataLayer;
using talnerex.SPS.Utility.GlobalConfiguration;
using Valnonex.Hosting.Contracts;
using Valnonex.Pandora.Contracts;
using Valnonex.Persistence;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.BizLogic.Behaviors
{
    public class GlobalConfigurationEntityBehavior : GenericEntityBehavior<DbRecord>
    {
        private readonly IDependencyResolver _dependencyResolver;

        public GlobalConfigurationEntityBehavior(IDependencyResolver resolver)
        {
            _dependencyResolver = resolver;
        }

        public override void OnSaved(DbRecord dbRecord, BehaviorActionContext context)
        {
            base.OnSaved(dbRecord, context);
            // Reload comes first because CheckDataLayerReinitialize reads the culture lists from
            // the refreshed configuration.
            GlobalConfigurationProvider.Instance.ReloadSettings();
            CheckDataLayerReinitialize();

            // Service registration changed and we must clear the DI-Container resolution cache.
            _dependencyResolver.Get<IApplicationService>().ClearCache();
        }

        private void CheckDataLayerReinitialize()
        {
            var cultureConfiguration = GlobalConfigurationProvider.Instance.GlobalConfiguration.CultureConfiguration;
            var cultures = cultureConfiguration.ConsoleSupportLanguages
                .Select(l => l.Culture)
                .Union(cultureConfiguration.MailSupportedLanguages.Select(l => l.Culture))
                .ToArray();

            // Takes each culture's LCID plus its Parent's LCID; Union drops repeats, so cultures
            // that share a parent, or that are listed for both console and mail, contribute each
            // ID once.
            var lcids = cultures
                .Select(c => c.LCID)
                .Union(cultures.Select(c => c.Parent.LCID))
                .ToArray();
            SPSDataEngine.Instance().LoadCultures(lcids);
        }
    }
}
