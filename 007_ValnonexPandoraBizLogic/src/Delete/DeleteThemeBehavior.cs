/*
 * Blocks deletion of themes when any selected theme is a system, active, new-UI active or fallback
 * theme. It declares no related objects for cascading.
 */
using Valnonex.BizLogic.Client.CascadeDelete;
using System;
using System.Linq;
using talnerex.SPS.DataLayer;

namespace Valnonex.Pandora.BizLogic.Delete
{
    public class DeleteThemeBehavior : SchemaTypeDeleteBehavior
    {
        public override DeleteObjectRelatedObjectsMapper[] GetRelatedObjectMappers()
        {
            return Array.Empty<DeleteObjectRelatedObjectsMapper>();
        }

        public override void BeforeDelete(DeleteObjectsOperationExecutionContext executionContext)
        {
            // An empty selection skips the query and goes straight to the base step.
            if (executionContext.DeleteObjects.Any())
            {
                var ids = executionContext.DeleteObjects.Select(x => x.Id);
                // The IN list matches the deleted IDs, and the OR group picks out any protected
                // flag set to 1.
                var where = Common.AsqlHelper.BuildInCondition("RelatedPDRThemeClassBase.[Expression-ObjectID]", ids) + " and (RelatedPDRThemeClassBase.System = 1 or RelatedPDRThemeClassBase.IsActive = 1 or RelatedPDRThemeClassBase.IsActiveForNewUi = 1 or RelatedPDRThemeClassBase.IsFallback = 1)";
                var result = FragmentRequestBase.SimpleLoad(SPSDataEngineSchemaReader.ClassGetIDFromName("PDRThemeType"), "ID", where);
                // One matching row is enough to throw for the whole batch, before the base step
                // runs.
                if (result.Rows.Count > 0)
                {
                    throw new Common.PandoraException("DeleteNotAllowedThemeError", "It is not allowed to delete System, Fallback, Active or Default theme");
                }
            }

            base.BeforeDelete(executionContext);
        }
    }
}
