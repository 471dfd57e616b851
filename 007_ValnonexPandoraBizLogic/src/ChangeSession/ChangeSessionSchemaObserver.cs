/*
 * Keeps one list of schema changes per user change session. SchemaChanged finds the current user's
 * session and merges the incoming change with any earlier entry for the same schema object id. It
 * then writes the session back inside a transaction scope. Pickup-data updates are not stored
 * here; they go to the observer resolved under the name "Recorder". Users without a session get
 * nothing recorded.
 */
using System;
using Valnonex.Pandora.Contracts.ConfigurationProject;
using Valnonex.Persistence.Contracts;
using System.Data;
using System.Linq;
using Valnonex.Hosting.Contracts;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Persistence.Contracts;
using Newtonsoft.Json.Linq;
using Valnonex.Pandora.Persistence.Contracts.ChangeSession;
using talnerex.SPS.DataLayer.Transaction;
using SchemaType = Valnonex.Persistence.Contracts.SchemaType;

namespace Valnonex.Pandora.BizLogic.ChangeSession
{
    public class ChangeSessionSchemaObserver : ISchemaChangeObserver
    {
        public ISolutionBuilderChangeObserver ChangeServiceObserver { get; set; }

        public ISolutionBuilderChangeSessionRepository SessionRepository { get; set; }
        public IPandoraUserProfile UserProfile { get; set; }

        public ChangeSessionSchemaObserver(ISolutionBuilderChangeSessionRepository sessionRepository, IPandoraUserProfile userProfile,IDependencyResolver dependencyResolver)
        {
            SessionRepository = sessionRepository;
            UserProfile = userProfile;
            // Resolved once at construction, so UpdatePickupData always forwards to this same
            // instance.
            ChangeServiceObserver = dependencyResolver.Get<ISolutionBuilderChangeObserver>("Recorder");
        }

        public void UpdatePickupData(ObjectClassSchema classSchema, DataTable original, DataTable updated)
        {
            ChangeServiceObserver.UpdatePickupData(classSchema, original, updated);
        }

        public void SchemaChanged(SchemaObject schemaObject, SchemaObject updatedSchemaObject, SchemaChangeType changeType)
        {
            var userId = this.UserProfile.UserId;
            // This check runs before the transaction is opened, so users with no session return
            // here without touching the scope.
            if (!SessionRepository.UserSessionExists(userId))
            {
                return;
            }
            // Enumeration types are recorded only when updated; their creation and deletion are
            // ignored.
            if (schemaObject.SchemaType == SchemaType.EnumerationType && changeType != SchemaChangeType.Updated)
            {
                return;
            }

            using (var ts = new SPSTransactionScope())
            {
                // The session is read again inside the scope. If it is null, the scope is disposed
                // without Complete and nothing is written.
                var userSession = SessionRepository.GetUserSession(userId);
                if (userSession == null)
                {
                    return;
                }
                // The merge is keyed by SchemaObjectId and uses only the first match.
                var existingObjectChange = userSession.SchemaChanges?.FirstOrDefault(so => so.SchemaObjectId == schemaObject.Id);
                if (existingObjectChange == null)
                {
                    // Before the snapshot is taken, an aggregation mixin reported as a composite
                    // reference type is changed in place on the caller's object to a plain Type.
                    if (schemaObject.SchemaType == SchemaType.CompositeReferenceType && schemaObject is ObjectClassSchema && ((ObjectClassSchema) schemaObject).ClassType == ClassType.AggregationMixin)
                    {
                        schemaObject.SchemaType = SchemaType.Type;
                    }
                    userSession.SchemaChanges = userSession.SchemaChanges ?? new System.Collections.Generic.List<SchemaChangeInfo>();
                    // InitialSchema serializes schemaObject, the first argument, as it was when
                    // the object first appeared in the session.
                    userSession.SchemaChanges.Add(new SchemaChangeInfo()
                    {
                        CreatedDate = DateTime.UtcNow,
                        ChangeType = changeType,
                        InternalName = schemaObject.InternalName,
                        InitialSchema = JToken.FromObject(schemaObject),
                        SchemaObjectId = schemaObject.Id,
                        SchemaType = schemaObject.SchemaType,
                        UpdatedDaate = DateTime.UtcNow,
                        DisplayName = schemaObject.DisplayName
                    });
                }
                else
                {
                    // A create followed by a delete cancels out. The entry is removed, so the
                    // session keeps no trace of the object.
                    if (existingObjectChange.ChangeType == SchemaChangeType.Created && changeType == SchemaChangeType.Deleted)
                    {
                        userSession.SchemaChanges.Remove(existingObjectChange);
                    }
                    else
                    {
                        existingObjectChange.UpdatedDaate = DateTime.UtcNow;
                        // Only a delete overrides the stored type. Created then Updated stays
                        // Created; Updated then Deleted becomes Deleted.
                        if (changeType == SchemaChangeType.Deleted)
                        {
                            existingObjectChange.ChangeType = changeType;
                        }
                    }
                }
                this.SessionRepository.Update(userId, userSession);
                // Reached only after the session is saved; each early return inside the scope
                // skips Complete.
                ts.Complete();
            }
        }
    }
}
