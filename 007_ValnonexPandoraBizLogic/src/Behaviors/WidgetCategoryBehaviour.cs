/*
 * Refuses to remove a widget category while any widget still references it. It also resets the
 * widget category service cache after a category is added, modified or removed. The reference
 * check queries the widget fragment's Category column for this category's id. The base class
 * notifies solution-builder change observers for adds and modifications, and rejects a null
 * resolver at construction.
 */
using System;
using System.Data;
using Valnonex.Common;
using Valnonex.Hosting.Contracts;
using Valnonex.Pandora.Contracts.ContentWidget;
using Valnonex.Persistence;
using Valnonex.Pandora.Persistence.Contracts.Entities;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.BizLogic.Behaviors
{
    /// <summary>
    /// WidgetCategoryBehaviour
    /// </summary>
    public class WidgetCategoryBehaviour :
        CommonSolutionBuilderBehavior<WidgetCategoryRecord>
    {
        /// <summary>
        /// The base constructor runs Guard.NullArgument, so a null resolver throws here.
        /// </summary>
        public WidgetCategoryBehaviour(IDependencyResolver dependencyResolver) : base(dependencyResolver)
        {
        }

        public override void OnAdded(WidgetCategoryRecord dbRecord, BehaviorActionContext context)
        {
            var widgetCategoryService = DependencyResolver.Get<IWidgetCategoryService>();
            // The null-conditional skips the reset when no category service is resolved; the reset
            // runs before base.OnAdded.
            widgetCategoryService?.ResetCache();

            base.OnAdded(dbRecord, context);
        }

        public override void OnModified(WidgetCategoryRecord dbRecord, BehaviorActionContext context)
        {
            var widgetCategoryService = DependencyResolver.Get<IWidgetCategoryService>();
            // The reset comes before the base hook, which passes the new record and
            // context.OldValue to the change observers.
            widgetCategoryService?.ResetCache();

            base.OnModified(dbRecord, context);
        }

        /// <summary>
        /// Throws an exception if there are widgets referencing the category.
        /// </summary>
        /// <param name="dbRecord"></param>
        /// <param name="context"></param>
        public override void OnRemoving(WidgetCategoryRecord dbRecord, BehaviorActionContext context)
        {

            var dbProvider = DependencyResolver.Get<IDbProvider>();

            // Finds PDRContentWidgetClassWidget rows whose Category column equals this record's
            // id, given in Guid "D" form.
            Guid[] ids = dbProvider.GetUnsecureData(
                "PDRContentWidgetClassWidget",
                "ID",
                $"Category = '{dbRecord.Id}'",
                dr => dr.Field<Guid>("ID"));

            // Any single referencing widget blocks the removal; zero matches let the method return
            // normally.
            if (ids.Length > 0)
            {
                // The user-friendly flag marks this message as meant for display to the user.
                throw new PandoraException(
                    isUserFriendlyMessage: true,
                    messageId: "Error.References",
                    mesasageDefaultTemplate: "The category could not be removed because there are widgets referencing on it.");
            }
        }

        public override void OnRemoved(WidgetCategoryRecord dbRecord, BehaviorActionContext context)
        {
            var widgetCategoryService = DependencyResolver.Get<IWidgetCategoryService>();
            // The reset runs only in OnRemoved, so a removal refused in OnRemoving leaves the
            // cache as it was.
            widgetCategoryService?.ResetCache();

            base.OnRemoved(dbRecord, context);
        }
    }
}
