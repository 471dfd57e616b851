/*
 * Maps ticketing kinds to schema object types and back, loads a ticket's type, object id and
 * number by ticket number or object id, and converts an activity between incident-like kinds. One
 * lazily built kind-to-type table backs all of the lookups, and KindsById is rebuilt from it on
 * each read. TransmuteIfNeeded first loads the ticket by object id. It skips the work when the
 * kinds already match or either kind is not incident-like, and otherwise builds the matching
 * activity object and calls Transmute with the target type's ID. Failures come back as
 * GenericResult values with messages instead of thrown exceptions.
 */
namespace Valnonex.CUSTUtility.Core.Ticketing
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using talnerex.SPS.Instrumentation;
    using talnerex.ServiceManager.BizLogic.Components;
    using talnerex.SPS.DataLayer;
    using talnerex.SPS.DataLayer.Schema.Internal;

    public static class TicketingUtil
    {
        /// <summary>
        /// The only kinds TransmuteIfNeeded converts between; any other source or target kind is
        /// reported as needing no change.
        /// </summary>
        public static readonly TicketingKind[] IncidentLikeKinds
            = { TicketingKind.SpsActivityTypeIncident, TicketingKind.SpsActivityTypeServiceRequest, TicketingKind.SpsActivityTypeTicket };

        /// <summary>
        /// Filled on the first read of TypesByKind. There is no lock, so two threads reading at the
        /// same moment may each build a list, and the later assignment is kept.
        /// </summary>
        private static SortedList<TicketingKind, ObjectType> _typesByKind;

        internal static SortedList<TicketingKind, ObjectType> TypesByKind
        {
            get
            {
                // Unknown maps to null, so a lookup of it finds an entry with no type. Every other
                // name is read from the schema object types on first use, so a missing name throws
                // from this getter.
                return _typesByKind ?? (_typesByKind = new SortedList<TicketingKind, ObjectType>
                {
                    { TicketingKind.Unknown, null },
                    { TicketingKind.SpsActivityTypeBase, SPSDataEngineSchemaReader.ObjectTypes["SPSActivityTypeBase"] },
                    { TicketingKind.SpsActivityTypeIncident, SPSDataEngineSchemaReader.ObjectTypes["SPSActivityTypeIncident"] },
                    { TicketingKind.SpsActivityTypeTicket, SPSDataEngineSchemaReader.ObjectTypes["SPSActivityTypeTicket"] },
                    { TicketingKind.SpsActivityTypeServiceRequest, SPSDataEngineSchemaReader.ObjectTypes["SPSActivityTypeServiceRequest"] },
                    { TicketingKind.SpsActivityTypeGroupTicket, SPSDataEngineSchemaReader.ObjectTypes["SPSActivityTypeGroupTicket"] },
                    { TicketingKind.SvmChangeRequestType, SPSDataEngineSchemaReader.ObjectTypes["SVMChangeRequestType"] },
                    { TicketingKind.SvmChangeApprovalType, SPSDataEngineSchemaReader.ObjectTypes["SVMChangeApprovalType"] },
                    { TicketingKind.SpsActivityTypeWorkflowTask, SPSDataEngineSchemaReader.ObjectTypes["SPSActivityTypeWorkflowTask"] },
                    { TicketingKind.SvcApprovalTaskType, SPSDataEngineSchemaReader.ObjectTypes["SVCApprovalTaskType"] },
                    { TicketingKind.SvmKbArticleType, SPSDataEngineSchemaReader.ObjectTypes["SVMKBArticleType"] }
                });
            }
        }


        /// <summary>
        /// Built anew on each access and skips Unknown, whose value is null. The indexer
        /// overwrites, so if two kinds shared a type ID the later kind in sort order would be kept.
        /// </summary>
        public static SortedList<Guid, TicketingKind> KindsById
        {
            get
            {
                var result = new SortedList<Guid, TicketingKind>();

                foreach (var item in TypesByKind.Where(a => a.Key != TicketingKind.Unknown))
                {
                    result[item.Value.ID] = item.Key;
                }

                return result;
            }
        }

        public static bool TryGetTypeIdByKind(TicketingKind kind, out Guid typeId)
        {
            var ok = TypesByKind.TryGetValue(kind, out var type);
            // For Unknown the lookup succeeds but the type is null, so this returns true with
            // Guid.Empty. A kind with no entry returns false with Guid.Empty.
            typeId = type?.ID ?? Guid.Empty;
            return ok;
        }

        public static bool TryGetTypeByKind(TicketingKind kind, out ObjectType type)
        {
            // Unlike TryGetTypeIdByKind, the null entry stored for Unknown counts as a failure
            // here.
            return TypesByKind.TryGetValue(kind, out type) && type != null;
        }

        public static bool TryGetKindByTypeId(Guid typeId, out TicketingKind kind)
        {
            // Scans in kind order, and the null Unknown entry never matches. With no match,
            // FirstOrDefault yields a default pair whose key is the enum's default value.
            var item = TypesByKind.FirstOrDefault(a => a.Value?.ID == typeId);
            kind = item.Key;
            return item.Key != TicketingKind.Unknown;
        }

        private static GenericResult<TicketingInfo> LoadTicketingInfo(string ticketNumber, bool numberIsOid)
        {
            // A blank or whitespace-only identifier is rejected before any query runs.
            if (string.IsNullOrWhiteSpace(ticketNumber))
                return new GenericResult<TicketingInfo>(false, null, "Ticket-Identification must not be empty.");

            var info = new TicketingInfo();

            try
            {
                // numberIsOid picks the filter column. Single quotes are doubled so a value such
                // as O'Brien becomes O''Brien inside the quoted literal.
                var table = FragmentRequestBase.SimpleLoad(SPSDataEngineSchemaReader.ClassGetIDFromName("SPSActivityClassBase"),
                    "TicketNumber,[Expression-ObjectID] AS ObjectID,T(SPSCommonClassBase).TypeID AS TypeID",
                    $"[{(numberIsOid ? "Expression-ObjectID" : "TicketNumber")}] = '{ticketNumber.Replace("'", "''")}'");

                // Only the first row is used, because every path inside the loop returns.
                foreach (DataRow row in table.Rows)
                {
                    info.TypeId = row.GetGuid("TypeID");
                    info.ObjectId = row.GetGuid("ObjectID");
                    info.TicketNumber = row.GetString("TicketNumber");

                    if (TryGetKindByTypeId(info.TypeId, out var kind))
                    {
                        info.Kind = kind;
                        return new GenericResult<TicketingInfo>(info);
                    }

                    // The row's data is still returned, but with Ok false.
                    return new GenericResult<TicketingInfo>(false, info, "Ticket-Kind is not supported for " + info.TicketNumber);
                }

                // Reached only when the query returned no rows.
                return new GenericResult<TicketingInfo>(false, info, "Ticket was not found for " + ticketNumber);
            }
            catch (Exception error)
            {
                // info may already hold values if the failure happened while a row was being read.
                return new GenericResult<TicketingInfo>(error, info, "Ticket failed to load for " + ticketNumber);
            }
        }

        public static GenericResult<TicketingInfo> LoadTicketingInfo(string ticketNumber)
        {
            return LoadTicketingInfo(ticketNumber, false);
        }

        public static GenericResult<TicketingInfo> LoadTicketingInfo(Guid ticketObjectId)
        {
            // The Guid is formatted in its default hyphenated form and compared against the object
            // id expression.
            return LoadTicketingInfo(ticketObjectId.ToString(), true);
        }

        public static GenericResult<TicketingInfo> TransmuteIfNeeded(Guid activityObjectId, TicketingKind targetKind, ILogger log)
        {
            var result = LoadTicketingInfo(activityObjectId);

            if (!result.Ok)
                return result;

            // Incident to Ticket goes on to transmute. Incident to Incident, or WorkflowTask to
            // Ticket, returns Ok true with nothing changed.
            if (targetKind == result.Data.Kind || !targetKind.In(IncidentLikeKinds) || !result.Data.Kind.In(IncidentLikeKinds))
                return new GenericResult<TicketingInfo>(true, result.Data, "No transmutation needed for " +
                    targetKind.ToString(EnumStringChoice.Description) + " " + result.Data.TicketNumber + ".");

            if (!TryGetTypeByKind(targetKind, out var type))
            {
                // Returns the load result with its Ok flag unchanged and this text appended to its
                // message.
                result.Message = Strings.Join(" ", true, result.Message, "Configuration-Item for " + targetKind + " could not be retrieved.");
                return result;
            }

            try
            {
                ActivityTicketCommon activity = null;

                // The guard above limits Kind to the three incident-like kinds, so one of these
                // cases always sets activity.
                switch (result.Data.Kind)
                {
                    case TicketingKind.SpsActivityTypeIncident:
                        activity = new ActivityIncident(result.Data.ObjectId);
                        break;

                    case TicketingKind.SpsActivityTypeTicket:
                        activity = new ActivityTicket(result.Data.ObjectId);
                        break;

                    case TicketingKind.SpsActivityTypeServiceRequest:
                        activity = new ActivityServiceRequest(result.Data.ObjectId);
                        break;
                }

                activity?.Transmute(type.ID, true);

                return new GenericResult<TicketingInfo>(true, result.Data, "Transmutation from " +
                    result.Data.Kind.ToString(EnumStringChoice.Description) + " to " +
                    targetKind.ToString(EnumStringChoice.Description) + " succeeded for " + result.Data.TicketNumber + ".");
            }
            catch (Exception error)
            {
                // The failure result carries the exception, and it is logged only when a logger
                // was passed.
                var message = new GenericResult<TicketingInfo>(false, result.Data, result.Data.TicketNumber +
                    " could not be transmuted from " + result.Data.Kind.ToString(EnumStringChoice.Description) + " to " +
                    targetKind.ToString(EnumStringChoice.Description) + ".") { Exception = error };

                log?.Error(message.Message, error);

                return message;
            }
        }
    }
}
