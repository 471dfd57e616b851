/*
 * Switching a flow's workflow on or off takes two steps: the fragment id is looked up as a row ID
 * in PLSLXamlComponentClassBase, that row's Expression-ObjectID is read, and the component service
 * switches that object id on or off.
 */
using System;
using System.Linq;
using Valnonex.DWP.Workflows.Contracts.Services;
using Valnonex.Persistence.Contracts;
using Valnonex.ServiceRepository.Contracts.ServiceContracts;

namespace Valnonex.DWP.Workflows.BizLogic.Services
{
    /// <summary>Switches the XAML workflow a flow was released as on and off (the workflow repository's component state).</summary>
    public class XamlWorkflowService : IXamlWorkflowService
    {
        /// <summary>
        /// Receives the component's object id, never the fragment row id passed in by callers.
        /// </summary>
        private readonly IXamlComponentService _xamlComponentService;
        private readonly IDbProvider _dbProvider;

        public XamlWorkflowService(IXamlComponentService xamlComponentService, IDbProvider dbProvider)
        {
            _xamlComponentService = xamlComponentService;
            _dbProvider = dbProvider;
        }

        /// <summary>
        /// An id matching no row gives Guid.Empty from FirstOrDefault, and that empty id is what
        /// Activate or Deactivate then receives.
        /// </summary>
        public void ActivateWorkflow(Guid xamlWorkflowFragmentId) => _xamlComponentService.Activate(GetComponentId(xamlWorkflowFragmentId));

        public void DeactivateWorkflow(Guid xamlWorkflowFragmentId) => _xamlComponentService.Deactivate(GetComponentId(xamlWorkflowFragmentId));

        /// <summary>The component (object) the XAML workflow row belongs to.</summary>
        private Guid GetComponentId(Guid xamlWorkflowFragmentId) =>
            _dbProvider.GetUnsecureData("PLSLXamlComponentClassBase", "[Expression-ObjectID] AS ObjectId", "ID = @id", ("@id", xamlWorkflowFragmentId))
                .Rows.Cast<System.Data.DataRow>().Select(r => (Guid)r["ObjectId"]).FirstOrDefault();
    }
}
