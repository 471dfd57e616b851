/*
 * Refuses to remove a widget while any widget instance still references it. It also resets the
 * widget service cache after a widget is added, modified or removed. The reference check queries
 * the widget instance fragment by the widget's id, and the refusal is thrown as a user-friendly
 * PandoraException. Each cache reset happens before the matching base hook runs.
 */
using System;
using System.Data;
using Valnonex.Common;
using Valnonex.Hosting.Contracts;
using Valnonex.Pandora.Contracts.ContentWidget.Widget;
using Valnonex.Persistence;
using Valnonex.Pandora.Persistence.Contracts.Entities;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.BizLogic.Behaviors
{
    /// <summary>
    /// WidgetBehaviour
    /// </summary>
    public class WidgetBehaviour :
        ContentWidgetBaseBehavior<WidgetRecord>
    {

        public WidgetBehaviour(IDependencyResolver dependencyResolver) : base(dependencyResolver)
        {

        }

        /// <summary>
        /// Throws an exception if there are widget instances referencing the widget.
        /// </summary>
        /// <param name="dbRecord"></param>
        /// <param name="context"></param>
        public override void OnRemoving(WidgetRecord dbRecord, BehaviorActionContext context)
        {

            var dbProvider = DependencyResolver.Get<IDbProvider>();

            // Looks for PDRWidgetInstanceClass rows whose Widget reference equals this record's
            // id. The id is formatted in Guid's default "D" form inside the where clause.
            Guid[] ids = dbProvider.GetUnsecureData(
                "PDRWidgetInstanceClass",
                "ID",
                $"Widget.[Expression-ObjectID] = '{dbRecord.Id}'",
                dr => dr.Field<Guid>("ID"));

            // One matching instance is enough to refuse the removal; with zero matches the method
            // returns and removal goes ahead.
            if (ids.Length > 0)
            {
                // The user-friendly flag marks this message as meant for display to the user.
                throw new PandoraException(
                    isUserFriendlyMessage: true, 
                    messageId: "Error.References", 
                    mesasageDefaultTemplate: "The widget could not be removed because there are instances referencing on it.");
            }
        }

        public override void OnAdded(WidgetRecord dbRecord, BehaviorActionContext context)
        {
            var widgetService = DependencyResolver.Get<IWidgetService>();
            // The null-conditional skips the reset when the resolver returns no widget service.
            widgetService?.ResetCache();

            // The base hook runs after the cache has been reset.
            base.OnAdded(dbRecord, context);
        }

        public override void OnModified(WidgetRecord dbRecord, BehaviorActionContext context)
        {
            var widgetService = DependencyResolver.Get<IWidgetService>();
            widgetService?.ResetCache();

            base.OnModified(dbRecord, context);
        }

        public override void OnRemoved(WidgetRecord dbRecord, BehaviorActionContext context)
        {
            var widgetService = DependencyResolver.Get<IWidgetService>();
            widgetService?.ResetCache();

            base.OnRemoved(dbRecord, context);
        }
    }
}
