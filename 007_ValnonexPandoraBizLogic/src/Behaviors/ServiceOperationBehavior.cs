namespace Valnonex.Pandora.BizLogic.Behaviors
{
    using System;
    using Valnonex.Persistence;

    using Valnonex.Pandora.Persistence.Contracts;
    using Valnonex.Persistence.Contracts;

    /// <summary>
    /// The model behavior for <see cref="ServiceOperationRecord"/>.
    /// </summary>
    public class ServiceOperationBehavior : GenericEntityBehavior<ServiceOperationRecord>
    {
        /// <summary>
        /// Fixes the proxy operation template.
        /// </summary>
        /// <param name="dbRecord">The DB record being creating.</param>
        /// <param name="context">The behavior action context.</param>
        public override void OnAdding(ServiceOperationRecord dbRecord, BehaviorActionContext context)
        {
            base.OnAdding(dbRecord, context);

            // Only proxy operations get the template rewritten; a record without a proxy HTTP
            // method keeps the placeholder untouched.
            if (dbRecord.Operation?.RouteTemplate != null &&
                !string.IsNullOrEmpty(dbRecord.Operation.ProxyHttpMethod))
            {
                // The placeholder becomes the record's own id in "D" format, e.g.
                // "ops/{operationId:Guid}/run" turns into
                // "ops/1b4e28ba-2fa1-11d2-883f-0016d3cca427/run".
                dbRecord.Operation.RouteTemplate =
                    dbRecord.Operation.RouteTemplate.Replace("{operationId:Guid}", dbRecord.Id.ToString("D"));
            }
        }
    }
}
