/*
 * Finds the workflow row in DWPWorkflowClassBase whose XamlWorkflow reference points at a given
 * component, and can clear that reference. Both operations do nothing when the DisplayExpression
 * metadata of the workflow table is missing, which the code treats as the workflow extension not
 * being installed.
 */
using System;
using System.Data;
using Valnonex.Common.DomainModel;
using Valnonex.ServiceRepository.BizLogic.Components.Repositories;
using Valnonex.ServiceRepository.Contracts.Components;
using talnerex.SPS.DataLayer;

namespace Valnonex.ServiceRepository.BizLogic.Persistence
{
    public class FlowComponentRepository : IFlowComponentRepository
    {
        public const string DWPWorkflowClassBaseTable = "DWPWorkflowClassBase";
        public const string DWPWorkflowClassVersionTable = "DWPWorkflowClassVersion";
        private readonly IDbProvider _dbProvider;

        public FlowComponentRepository(IDbProvider dbProvider)
        {
            _dbProvider = dbProvider;
        }

        public FlowComponentInfo GetFlowByXaml(Guid componentId)
        {
            if (!IsWorkflowExtensionInstalled())
            {
                return null;
            }
            // The component id is quoted inside the filter text, and ObjectId is aliased so that
            // ProjectedAs can fill FlowComponentInfo. Only the first matching row is used.
            var flowComponentRow = _dbProvider.GetData(DWPWorkflowClassBaseTable, "ID, XamlWorkflow, [Expression-ObjectID] as ObjectId ", String.Format("XamlWorkflow.[Expression-ObjectID] ='{0}'", componentId));
            if (flowComponentRow.Rows.Count == 0)
            {
                return null;
            }
            return flowComponentRow.Rows[0].ProjectedAs<FlowComponentInfo>();
        }

        /// <summary>
        /// Returns false when no flow is linked and true after the link is cleared. A failed update
        /// is rethrown with a localized message naming both ids, with the original exception kept
        /// as the inner exception.
        /// </summary>
        public bool TryUnlinkFlowFromXaml(Guid componentId)
        {
            var flowComponent = GetFlowByXaml(componentId);
            if (flowComponent == null)
            {
                return false;
            }

            try
            {
                _dbProvider.Update(DWPWorkflowClassBaseTable, "XamlWorkflow", "NULL As XamlWorkflow",
                    String.Format("ID='{0}'", flowComponent.ID));
            }
            catch (Exception ex)
            {
                throw new Exception(
                    LocalizationHelper.GetResourceString(this, "UnlinkFailedMessage", new Guid?[] { flowComponent.ID, componentId }),
                    ex);
            }

            return true;
        }

        private bool IsWorkflowExtensionInstalled()
        {
            return _dbProvider.GetMetaInfo(DWPWorkflowClassBaseTable, "DisplayExpression") != null;
        }
    }
}
