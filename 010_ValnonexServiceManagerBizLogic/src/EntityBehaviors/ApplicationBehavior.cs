/*
 * When an application record is modified, clears the content widget cache and, for the application
 * whose ID equals _selfServicePortalApplicationId, adjusts the ticket wizard settings.
 * SetEnableTicketWizard reloads that application through IApplicationService and, only when its
 * WizardDockPosition is 0, issues three direct database updates.
 */
using Valnonex.Hosting.Contracts;
using Valnonex.Persistence.Contracts;
using Valnonex.Pandora.BizLogic;
using Valnonex.Pandora.BizLogic.Behaviors;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Persistence.Contracts;

namespace Valnonex.ServiceManager.BizLogic.EntityBehaviors
{
    public class ApplicationBehavior : CommonSolutionBuilderBehavior<ApplicationItemRecord>
    {
        private readonly IDependencyResolver _dependencyResolver;
        /// <summary>
        /// Fixed ID compared in OnModified and used again to reload the application in
        /// SetEnableTicketWizard.
        /// </summary>
        private System.Guid _selfServicePortalApplicationId = new System.Guid("570AAC3D-1E3C-E511-14A9-00248CFE5192");

        public ApplicationBehavior(IDependencyResolver dependencyResolver) : base(dependencyResolver)
        {
            _dependencyResolver = dependencyResolver;
        }

        public override void OnModified(ApplicationItemRecord dbRecord, BehaviorActionContext context)
        {
            base.OnModified(dbRecord, context);

            if (dbRecord.Application.Id == _selfServicePortalApplicationId)
            {
                this.SetEnableTicketWizard();
            }

            // Runs for every modified application and after any wizard updates, so the cache is
            // cleared once those writes are done.
            _dependencyResolver.Get<IContentWidgetCommonService>().ClearWidgetsCache();
        }

        /// <summary>
        /// Set enableTicketWizard configuration for self service portal.
        /// </summary>
        private void SetEnableTicketWizard()
        {
            var configsItemClass = "SPSGlobalConfigurationClassServiceDesk";
            var widgetClass = "PDRContentWidgetClassBase";
            var actionClass = "PDRActionClassBase";
            var enableTicketWizardFieldName = "EnableTicketWizard";
            var enabledFieldName = "Enabled";
            var widgetFieldName = "Widget";
            var dbProvider = _dependencyResolver.Get<IDbProvider>();
            var spApplication = _dependencyResolver.Get<IApplicationService>().Get(_selfServicePortalApplicationId);
            // A null application makes the lifted comparison false, so nothing is written. The
            // three updates set EnableTicketWizard to 0 on every configuration row (where "1=1"),
            // set Enabled to 0 on one widget row, and repoint the Widget field of one action row,
            // each row selected by a fixed ID.
            if (spApplication?.WizardDockPosition == 0)
            {
                dbProvider.Update(configsItemClass, enableTicketWizardFieldName, $" 0 as {enableTicketWizardFieldName}", "1=1");
                dbProvider.Update(widgetClass, enabledFieldName, "0 as " + enabledFieldName,
                    "ID = '1980DE08-9AB8-8835-5475-04791C03C641'");
                dbProvider.Update(actionClass, widgetFieldName, "'AFCCE07B-8CFA-E611-B793-D43D7E57185C' as " + widgetFieldName,
                    "ID = 'BFE691A8-4D50-E711-F586-7824AF394F88'");

            }
        }
    }
}
