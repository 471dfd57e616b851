/*
 * Keeps a quick call template's priority derived from its impact and urgency on every save.
 */
namespace Valnonex.ServiceManager.BizLogic.EntityBehaviors
				
				{
    using Valnonex.Hosting.Contracts;
    using Valnonex.Persistence;
    using Valnonex.Persistence.Contracts;
    using Valnonex.ServiceManager.BizLogic.Entities;
    using talnerex.ServiceManager.BizLogic.Components;

    public class QuickCallEntityBehavior : GenericEntityBehavior<QuickCallRecord>
        {
        private readonly IDependencyResolver _resolver;

        public QuickCallEntityBehavior(IDependencyResolver resolver)
            {
            this._resolver = resolver;
            }

        public override void OnSaving(QuickCallRecord dbRecord, BehaviorActionContext context)
            {
            // Computed before base.OnSaving, so the base save sees the derived priority and any
            // directly entered value is replaced.
            dbRecord.ActivityTemplateBase.Priority = ActivityCommon.GetPriorityFromImpactAndUrgency(dbRecord.QuickCallBase.Impact, dbRecord.QuickCallBase.Urgency);
            base.OnSaving(dbRecord, context);
            }
        }
    }
