using System;
using System.Linq;
using Valnonex.Common.Extensions;
using Valnonex.DWP.Workflows.Contracts.Persistence;
using Valnonex.DWP.Workflows.Contracts.Versioning;
using Valnonex.Persistence.Contracts;

namespace Valnonex.DWP.Workflows.Persistence
{
    /// <summary>
    /// The draft of a flow: one row of DWPWorkflowClassIntermediateVersion whose Flow column holds the flow's main class
    /// row id. A flow is found by that id or by its object id.
    /// </summary>
    public class FlowIntermediateRepository : IFlowIntermediateRepository
    {
        private const string ClassName = "DWPWorkflowClassIntermediateVersion";
        private const string ByFlow = "Flow = @id OR Flow IN (SELECT ID FROM DWPWorkflowClassBase WHERE [Expression-ObjectID] = @id)";
        private readonly IDbProvider _dbProvider;

        public FlowIntermediateRepository(IDbProvider dbProvider)
        {
            _dbProvider = dbProvider;
        }

        /// <summary>Stores the draft under the flow's row id, also when the flow is given by its object id.</summary>
        public void Create(Guid flowId, Guid user, string document) =>
            _dbProvider.ExecuteQuery($"INSERT INTO {ClassName} (ID, [Expression-ObjectID], Flow, [User], Document) VALUES (@new, @new, " +
                "COALESCE((SELECT ID FROM DWPWorkflowClassBase WHERE [Expression-ObjectID] = @id), @id), @user, @document)",
                ("@new", Guid.NewGuid()), ("@id", flowId), ("@user", user), ("@document", document));

        public DWPWorkflowVersionInfo Get(Guid flowId) =>
            _dbProvider.ExecuteQuery($"SELECT ID, Flow, [User], Document FROM {ClassName} WHERE {ByFlow}", ("@id", flowId)).Rows.Cast<System.Data.DataRow>()
                .Select(r => new DWPWorkflowVersionInfo
                {
                    Id = r.GetField<Guid>("ID"),
                    Flow = r.GetField<Guid>("Flow"),
                    User = r.GetField<Guid>("User"),
                    Document = r.GetField<string>("Document")
                })
                .FirstOrDefault();

        public void Update(Guid flowId, DWPWorkflowVersionInfo version) =>
            _dbProvider.ExecuteQuery($"UPDATE {ClassName} SET [User] = @user, Document = @document WHERE {ByFlow}",
                ("@id", flowId), ("@user", version.User), ("@document", version.Document));

        public void Remove(Guid flowId) => _dbProvider.ExecuteQuery($"DELETE FROM {ClassName} WHERE {ByFlow}", ("@id", flowId));
    }
}
