/*
 * Reacts to changes in the global configuration record. Before a dialog save, it clears stale
 * errors on mailboxes that newly reached status 2. When workspaces are switched on, it assigns the
 * default workspace to existing entries that have none. After a modification, it updates the
 * ticket-wizard widget and action rows to match the new setting, clears their caches, and reloads
 * the global settings.
 */
namespace Valnonex.ServiceManager.BizLogic.EntityBehaviors
{
    using System;
    using System.Linq;

    using Valnonex.Common;
    using Valnonex.CommonDbRecords.Contracts;
    using Valnonex.CommonDbRecords.Contracts.GlobalConfiguration;
    using Valnonex.Hosting.Contracts;
    using Valnonex.Pandora.Contracts;
    using Valnonex.Pandora.Contracts.Dialog;
    using Valnonex.Persistence;
    using Valnonex.Persistence.Contracts;
    using Valnonex.ServiceManager.BizLogic.Components;

    using talnerex.SPS.Utility.GlobalConfiguration;

    public class GlobalConfigurationEntityBehavior : GenericEntityBehavior<GlobalConfigurationRecord>
    {
        private readonly IDependencyResolver _resolver;

        /// <summary>
        /// This is the workspace id written into rows that have no workspace when workspaces are
        /// first enabled.
        /// </summary>
        private Guid _serviceDeskDefaultWorkspaceId;

        private readonly ILog _logger;

        public GlobalConfigurationEntityBehavior(IDependencyResolver resolver)
        {
            this._resolver = resolver;
            this._logger = LogFactory.GetLog(typeof(GlobalConfigurationEntityBehavior));
            this._serviceDeskDefaultWorkspaceId = new Guid("F454DE08-CB53-08AE-B410-562F0800D9FD");
        }

        public override void OnModified(GlobalConfigurationRecord dbRecord, BehaviorActionContext context)
        {
            base.OnModified(dbRecord, context);
            // The widget and action rows are updated before the settings reload, and their caches
            // are cleared inside that call.
            this.SetEnabledReportTicketDialogAsWizard();

            var globalSettings = new GlobalSettings(this._logger);
            globalSettings.ReloadSettings();
        }

        public override void OnSaving(GlobalConfigurationRecord dbRecord, BehaviorActionContext context)
        {
            base.OnSaving(dbRecord, context);

            // These checks run only for dialog saves with an old record to compare against.
            if (context is DialogActionContext && context.OldValue is GlobalConfigurationRecord oldRecord)
            {
                // A mailbox counts as newly tested when it is not deleted, has status 2, and was
                // not already at status 2 with the same id in the old record. New mailboxes at
                // status 2 count too.
                var testedMailboxes = dbRecord.MailBoxes.Where(mb => !mb.IsDeleted && mb.Status == 2
                                                                     && !oldRecord.MailBoxes.Any(mbOld => mbOld.Id == mb.Id && mbOld.Status == mb.Status));

                foreach (var testedMailbox in testedMailboxes)
                {
                    testedMailbox.LastErrorMessage = null;
                }

                // The backfill runs only on the switch from disabled to enabled, not on later
                // saves.
                if (!oldRecord.ServiceDesk.EnableWorkspaces && dbRecord.ServiceDesk.EnableWorkspaces)
                {
                    var dbProvider = this._resolver.Get<IDbProvider>();

                    // For categories, only top-level rows without a workspace are assigned, and
                    // one fixed ID is excluded.
                    dbProvider.Update("SPSScCategoryClassBase", "Workspace", $"'{this._serviceDeskDefaultWorkspaceId}' AS Workspace", "Workspace IS NULL AND Parent IS NULL AND ID <> '3EE839FA-05CC-EA11-FBA7-0C9D921BFEDC'");
                    dbProvider.Update("SPSQuickCallClassBase", "Workspace", $"'{this._serviceDeskDefaultWorkspaceId}' AS Workspace", "Workspace IS NULL");
                    dbProvider.Update("SVMEmailTemplateClassBase", "Workspace", $"'{this._serviceDeskDefaultWorkspaceId}' AS Workspace", "Workspace IS NULL");
                    dbProvider.Update("SVMEmailSignatureClassBase", "Workspace", $"'{this._serviceDeskDefaultWorkspaceId}' AS Workspace", "Workspace IS NULL");
                    dbProvider.Update("SPSActivityTemplateClassBase", "Workspace", $"'{this._serviceDeskDefaultWorkspaceId}' AS Workspace", "Workspace IS NULL");
                    // The change template table keeps its workspace in the InWorkspace column
                    // instead of Workspace.
                    dbProvider.Update("SVMChangeTemplateClassBase", "InWorkspace", $"'{this._serviceDeskDefaultWorkspaceId}' AS InWorkspace", "InWorkspace IS NULL");
                    dbProvider.Update("ESMKBArticleTemplateClass", "Workspace", $"'{this._serviceDeskDefaultWorkspaceId}' AS Workspace", "Workspace IS NULL");
                }
            }
        }

        /// <summary>
        /// Enables the wizard widget and points the report action at it when EnableTicketWizard is
        /// on. Otherwise it disables the widget and points the action at another widget.
        /// </summary>
        private void SetEnabledReportTicketDialogAsWizard()
        {
            var tableWidget = "PDRContentWidgetClassBase";
            var tableAction = "PDRActionClassBase";
            var widgetAttribute = "Widget";
            var enabledAttribute = "Enabled";

            var serviceDeskConfigurationAttributes = new ServiceDeskConfigurationAttributes();
            // The attributes are reloaded so that the flag read below reflects the values just
            // saved.
            serviceDeskConfigurationAttributes.Reload();

            var dbProvider = this._resolver.Get<IDbProvider>();

            dbProvider.Update(tableWidget, enabledAttribute, $"{(serviceDeskConfigurationAttributes.EnableTicketWizard ? 1 : 0)} as {enabledAttribute}", "ID = '1980DE08-9AB8-8835-5475-04791C03C641'");
            dbProvider.Update(tableAction, widgetAttribute, $"{(serviceDeskConfigurationAttributes.EnableTicketWizard ? "'1980DE08-9AB8-8835-5475-04791C03C641'" : "'AFCCE07B-8CFA-E611-B793-D43D7E57185C'")} as {widgetAttribute}", "ID = 'BFE691A8-4D50-E711-F586-7824AF394F88'");

            var widgetService = this._resolver.Get<IContentWidgetCommonService>();
            var actionService = this._resolver.Get<IActionService>();

            // Both caches are cleared so the updated rows are read again from the database.
            widgetService.ClearWidgetsCache();
            actionService.ClearCache();
        }
    }
}
