/*
 * Extends deletion of recurring activities using the option sent as JSON in ExtensionDialogParams.
 * With Series, every other activity sharing the deleted object's RecurrenceID is deleted too. With
 * Occurence, a copy is saved as the next occurrence, provided the schedule is enabled and has
 * cycles left, and a journal entry records it. With no dialog parameters, only the base behaviour
 * runs.
 */
namespace Valnonex.ServiceManager.BizLogic.Delete
{
    using System;
    using System.Linq;

    using Valnonex.BizLogic.Client.CascadeDelete;
    using Valnonex.BizLogic.Common.Journal;
    using Valnonex.Common;
    using Valnonex.Contracts.Platform.Journal;

    using Newtonsoft.Json;

    using talnerex.ServiceManager.BizLogic.Components;
    using talnerex.ServiceManager.Common;
    using talnerex.SPS.DataLayer;
    using talnerex.SPS.DataLayer.Transaction;

    public class DeleteTask : SchemaTypeDeleteBehavior
    {
        public override DeleteObjectRelatedObjectsMapper[] GetRelatedObjectMappers()
        {
            return new DeleteObjectRelatedObjectsMapper[0];
        }

        public override void BeforeDelete(DeleteObjectsOperationExecutionContext executionContext)
        {
            // The base behaviour runs first, whatever the dialog parameters hold.
            base.BeforeDelete(executionContext);

            // A null or empty parameter string skips all recurrence handling.
            if (!string.IsNullOrEmpty(executionContext.ExtensionDialogParams))
            {
                var extensionParams = JsonConvert.DeserializeObject<ExtensionDialogParams>(executionContext.ExtensionDialogParams);

                // A null deserialization result falls back to Occurence. A JSON object without
                // Options yields the enum default, Series (0).
                var removeOptions = extensionParams?.Options ?? RecurrenceRemoveOptions.Occurence;
                if (removeOptions == RecurrenceRemoveOptions.Series)
                {
                    foreach (var obj in executionContext.DeleteObjects)
                    {
                        var removableObject = ObjectRequest.GetSPSObject(obj.TypeId, obj.Id);
                        // Only objects carrying a schedule fragment are recurring; others are left
                        // to the normal delete.
                        if (removableObject.GetFragmentCount("PLBEActivationClassSchedule") > 0)
                        {
                            // it is recurring task or ticket: delete all recurrences
                            var recurrenceId = Convert.ToString(removableObject["PLBEActivationClassSchedule"]["RecurrenceID"]).Replace("'", "''");
                            // Loads every activity with the same RecurrenceID except those already
                            // in this delete operation. Single quotes in the id are doubled for
                            // the query literal, so a'b becomes a''b.
                            var dt = FragmentRequestBase.SimpleLoad(
                                SPSDataEngineSchemaReader.ClassGetIDFromName("SPSActivityClassBase"),
                                "[Expression-ObjectId] as ObjectId, T(SPSCommonClassbase).TypeId as TypeId",
                                $"T(PLBEActivationClassSchedule).RecurrenceID='{recurrenceId}' AND NOT ({AsqlHelper.BuildInCondition("[Expression-ObjectId]", executionContext.DeleteObjects.Select(delObj => delObj.Id))})");
                            // Each match is loaded by its type and id and deleted on its own.
                            for (var i = 0; i < dt.DataSet.Tables[0].Rows.Count; i++)
                            {
                                var row = dt.DataSet.Tables[0].Rows[i];
                                var activity = ObjectRequest.GetSPSObject(
                                    ConvertHelper.ParseGuid(row["TypeId"]),
                                    ConvertHelper.ParseGuid(row["ObjectId"]));

                                activity.Delete();
                            }
                        }
                    }
                }

                // This is a separate check from the Series branch, but the two values differ, so
                // at most one branch runs. OccurenceFinish triggers neither.
                if (removeOptions == RecurrenceRemoveOptions.Occurence)
                {
                    foreach (var obj in executionContext.DeleteObjects)
                    {
                        var removableObject = ObjectRequest.GetSPSObject(obj.TypeId, obj.Id);
                        if (removableObject.GetFragmentCount("PLBEActivationClassSchedule") > 0)
                        {
                            // it is recurring task or ticket: create new occurrence
                            var today = DateTime.Today.ToUniversalTime();
                            // The schedule is built from the first row of the schedule fragment.
                            var schedule = ScheduleDefinition.Load(removableObject["PLBEActivationClassSchedule", 0]);

                            // A disabled schedule produces no further occurrence.
                            if (!schedule.IsDisabled)
                            {
                                // An unparsable due date defaults to today. A past one is raised
                                // to today so the new occurrence does not start in the past.
                                var processUntilDateOld = ConvertHelper.ParseDateTime(
                                                        removableObject["SPSActivityClassBase"]["ProcessUntilDate"],
                                                        today);

                                if (processUntilDateOld < today)
                                {
                                    processUntilDateOld = today;
                                }

                                // Check we still have cycles
                                if ((schedule.CycleLimit == CycleType.ByCycles && schedule.CurrentCycle + 1 < schedule.MaxCycle)
                                    || (schedule.CycleLimit == CycleType.UntilDate && schedule.GetNextTime(processUntilDateOld).Date <= schedule.EndAfter.Date)
                                    || schedule.CycleLimit == CycleType.None)
                                {
                                    // Reached when cycles remain. With ByCycles, CurrentCycle 2
                                    // and MaxCycle 5 pass (3 < 5), but CurrentCycle 4 fails.
                                    // UntilDate passes when the next time is on or before
                                    // EndAfter, and None always passes.
                                    removableObject = removableObject.CreateCopy(false);
                                    // The copy runs at the old due date and becomes due at the
                                    // next schedule time. It gets no ticket number, creation time
                                    // now, state New and the cycle counter incremented, and its
                                    // unit-of-work table is dropped.
                                    removableObject["PLBEActivationClassSchedule"]["RunTime"] = processUntilDateOld;
                                    removableObject["SPSActivityClassBase"]["ProcessUntilDate"] = schedule.GetNextTime(processUntilDateOld);
                                    removableObject["SPSActivityClassBase"]["TicketNumber"] = null;
                                    removableObject["SPSActivityClassBase"]["CreatedDate"] = DateTime.UtcNow;
                                    removableObject["SPSCommonClassbase"]["State"] = (int)ActivityState.New;
                                    removableObject["PLBEActivationClassSchedule"]["CurrentCycle"] = schedule.CurrentCycle + 1;
                                    removableObject.RemoveClassTable("SPSActivityClassUnitOfWork");

                                    // Escalation points are recalculated for the new dates before
                                    // the copy is saved.
                                    ActivityCommon.SetEscalationPoints(removableObject, EscalationCalculations.RecalculateAll);

                                    removableObject.Update();

                                    // Logs the new occurrence with the description as comments and
                                    // the source activity's creator.
                                    var je = new JournalEntry(removableObject.ObjectID, removableObject.TypeID, (int)JournalType.OccurenceCreated)
                                    {
                                        Comments = ConvertHelper.ParseString(removableObject["SPSActivityClassBase"]["DescriptionHTML"]),
                                        Creator = ConvertHelper.ParseGuid(removableObject["SPSActivityClassBase"]["Creator"])
                                    };
                                    JournalManager.AddJournalEntry(je);
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Dialog extension parameters.
    /// </summary>
    public class ExtensionDialogParams
    {
        /// <summary>
        /// Recurrence remove options.
        /// </summary>
        public RecurrenceRemoveOptions Options { get; set; }
    }

    /// <summary>
    /// Recurrence remove options.
    /// </summary>
    public enum RecurrenceRemoveOptions
    {
        /// <summary>
        /// Series is 0, so it is the value Options takes when the JSON omits it.
        /// </summary>
        Series = 0,
        Occurence,
        /// <summary>
        /// Neither recurrence branch handles this value, so only the base behaviour applies.
        /// </summary>
        OccurenceFinish
    }
}
