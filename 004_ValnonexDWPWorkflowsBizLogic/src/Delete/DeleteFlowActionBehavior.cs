/*
 * Stops the deletion of workflow action records while any workflow's released version still names
 * them. GetFlows looks up the deleted IDs in the action table and builds an OR of LIKE tests, one
 * per technical name, against each workflow's released document. It returns the matching workflows
 * as delete infos. BeforeDelete, GetRelatedObjects, GetMessage and GetMessageType each call
 * GetFlows again, so both queries rerun on every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valnonex.BizLogic.Client;
using Valnonex.BizLogic.Client.CascadeDelete;
using Valnonex.Common;
using Valnonex.Common.Extensions;
using Valnonex.DWP.Workflows.Persistence.Entities;
using Valnonex.Hosting.Contracts;
using Valnonex.Pandora.BizLogic.Delete;
using Valnonex.Persistence.Contracts;

namespace Valnonex.DWP.Workflows.BizLogic.Delete
{
    public class DeleteFlowActionBehavior : CommonSolutionBuilderDeletBehavior
    {
        private readonly IDbProvider _dbProvider;

        public DeleteFlowActionBehavior(IDependencyResolver dependencyResolver) : base(dependencyResolver)
        {
            this._dbProvider = dependencyResolver.Get<IDbProvider>();
        }

        public override DeleteObjectRelatedObjectsMapper[] GetRelatedObjectMappers() => Array.Empty<DeleteObjectRelatedObjectsMapper>();

        public override void BeforeDelete(DeleteObjectsOperationExecutionContext executionContext)
        {
            // The Count check skips both queries when nothing is selected. The exception is thrown
            // before the base BeforeDelete runs, so any single matching workflow halts the whole
            // deletion.
            if (executionContext.DeleteObjects.Count > 0 && GetFlows(executionContext.DeleteObjects).Length > 0)
                throw new PandoraException(false, "HaveAffectedFlows", "The Workflow Step(s) cannot be deleted, as it is used in the latest released version of following Workflows.");
            base.BeforeDelete(executionContext);
        }

        public override DeleteObjectInfo[] GetRelatedObjects(ICollection<DeleteObjectInfo> deletedObjects) => GetFlows(deletedObjects);

        private DeleteObjectInfo[] GetFlows(ICollection<DeleteObjectInfo> deletedObjects)
        {
            // Matches action rows by the Id of each delete info, while the object ID read back
            // comes from the Expression-ObjectID column.
            var condition = AsqlHelper.BuildInCondition("ID", deletedObjects.Select(d => d.Id));
           

            var validActions = this._dbProvider.GetUnsecureData("DWPWorkflowActionClassBase", "ID, [Expression-ObjectID] as ObjectId, TechnicalName", condition, r => (ObjectId: r.GetField<Guid>("ObjectId"), Name:r.GetField<string>("TechnicalName"))); //all the actions with technical name

            //Looking for workflows whose released version contains at least one of these actions:


            var logicalOr = new System.Text.StringBuilder("");
            // For names A and B the condition becomes " ReleasedVersion.Document like '%A%'OR
            // ReleasedVersion.Document like '%B%'". This is a substring test, so a name contained
            // in a longer one also matches.
            for (int i = 0; i < validActions.Length; i++)
            {
                var str = i > 0 ? "OR" : "";
                // Doubling single quotes keeps a name such as O'Neil inside the string literal.
                logicalOr.AppendFormat("{0} ReleasedVersion.Document like '%{1}%'", str, validActions[i].Name?.Replace("'", "''"));
            }


            var flowsCondition = this._dbProvider.GetUnsecureData("DWPWorkflowClassBase"
                , "ID,[Expression-ObjectID] as ObjectID, Name, ReleasedVersion.Document as Document"
                , logicalOr.ToString()
                , r => (ID: r.GetField<Guid>("ID"), ObjectID: r.GetField<Guid>("ObjectID"))
                );

            // Each match is typed with FlowFragment.TypeId and keyed by the workflow's object ID,
            // not its row ID.
            return flowsCondition.Select(f => CreateForDelete(FlowFragment.TypeId, f.ObjectID)).ToArray();
        }

        /// <summary>
        /// The text is the same as the exception in BeforeDelete, so the dialog and the refusal
        /// read alike.
        /// </summary>
        public override string GetMessage(ICollection<DeleteObjectInfo> deletedObjects) => GetFlows(deletedObjects).Length > 0 ? "The Workflow Step(s) cannot be deleted, as it is used in the latest released version of following Workflows." : "";

        public override MessageType GetMessageType(ICollection<DeleteObjectInfo> deletedObjects) => GetFlows(deletedObjects).Length > 0 ? MessageType.Warning : MessageType.Information;

        /// <summary>
        /// All four flags are false, so each returned workflow is a plain, visible entry that
        /// neither blocks nor skips deletion.
        /// </summary>
        internal static DeleteObjectInfo CreateForDelete(Guid typeId, Guid objectId) => new DeleteObjectInfo
        {
            Id = objectId,
            TypeId = typeId,
            BlockDelete = false,
            IsFragment = false,
            HideInDialog = false,
            SkipDelete = false
        };
    }
}
