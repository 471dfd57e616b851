/*
 * Executing replaces a released flow's scheduler activation: the existing activation is removed
 * first, then schedule settings are read from the flow trigger's first parameter. Those settings
 * are parsed into a Schedule, which is turned into a single ScheduleDefinition and wrapped in an
 * ActivationDefinition with one task for the workflow start engine. The activation is stored, and
 * only after that, when a start and a known time zone are given, its schedule row is updated with
 * the zone and run time. The static helpers that build names and schedules can also be called on
 * their own.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;
using Valnonex.DWP.Workflows.Contracts;
using Valnonex.DWP.Workflows.Contracts.DataContracts;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Schedule;
using Valnonex.DWP.Workflows.Contracts.NewDocument;
using Valnonex.DWP.Workflows.Contracts.NewDocument.Items;
using Valnonex.DWP.Workflows.Contracts.NewDocument.Parameters;
using Valnonex.DWP.Workflows.Contracts.PostReleaseActions;
using Valnonex.DWP.Workflows.Contracts.Services;
using Valnonex.DWP.Workflows.Contracts.Transformation.ValueTypes;
using Valnonex.Hosting.Contracts;
using Valnonex.HostScheduler.Contracts;
using Valnonex.HostScheduler.Contracts.Activation;
using Valnonex.HostScheduler.Contracts.Data;
using Valnonex.Persistence.Contracts;
using Valnonex.ServiceRepository.BizLogic.Components.Repositories;
using Valnonex.ServiceRepository.Common;
using Valnonex.ServiceRepository.Common.Engines.WorkflowFactory;
using talnerex.SPS.Engines;

namespace Valnonex.DWP.Workflows.BizLogic.PostReleaseActions
{
    /// <summary>
    /// Post-release action that links a released flow to a recurring activation, so the scheduler
    /// starts the flow's workflow on the configured cycle.
    /// </summary>
    public class ScheduleTriggerPostReleaseAction : IPostReleaseAction
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private IDependencyResolver _dependencyResolver;
        /// <summary>
        /// The three Lazy services are resolved from the resolver only on the first .Value, so
        /// constructing the action needs none of them yet; the database provider, by contrast, is
        /// resolved at once.
        /// </summary>
        private readonly Lazy<IXamlComponentRepository> _xamlComponentRepository;
        private readonly Lazy<IEngineActivationCreator> _engineActivationCreator;
        private readonly Lazy<IEngineActivationService> _engineActivationService;
        private readonly IDbProvider _dbProvider;
        private readonly Guid _startWorkflowEngineId;

        public ScheduleTriggerPostReleaseAction(IDependencyResolver dependencyResolver)
        {
            _dependencyResolver = dependencyResolver;
            _xamlComponentRepository = new Lazy<IXamlComponentRepository>(dependencyResolver.Get<IXamlComponentRepository>);
            _engineActivationCreator = new Lazy<IEngineActivationCreator>(dependencyResolver.Get<IEngineActivationCreator>);
            _engineActivationService = new Lazy<IEngineActivationService>(dependencyResolver.Get<IEngineActivationService>);
            _dbProvider = dependencyResolver.Get<IDbProvider>();
            // the workflow start engine (the engine of the activations that start workflows, see DeleteFlowBehavior)
            _startWorkflowEngineId = new Guid("9F909491-1245-E211-DC8E-BC5FF41A70C0");
        }

        [Serializable]
        private class WdWorkflowFactoryData : DTO
        {
            public WdWorkflowFactoryData()
            {
            }

            protected WdWorkflowFactoryData(SerializationInfo info, StreamingContext context) : base(info, context)
            {
            }

            public string WorkflowName { get; set; }

            public Guid WorkflowId { get; set; }

            /// <inheritdoc />
            public override void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                info.AddValue("WorkflowName", WorkflowName);
                info.AddValue("WorkflowId", WorkflowId);
            }

            /// <inheritdoc />
            protected override void IniProperty(string name, object val)
            {
                switch (name)
                {
                    case "WorkflowName":
                        WorkflowName = (string) val;
                        break;
                    case "WorkflowId":
                        WorkflowId = (Guid) val;
                        break;
                }
            }
        }

        /// <summary>
        /// Removal always runs, even when CreateEngineActivation later returns early. A flow with
        /// no xaml or no schedule parameters therefore ends with no new activation.
        /// </summary>
        public void Execute(FlowXamlInfo flowInfo, FlowDocument document)
        {
            _engineActivationService.Value.RemoveEngineActivation(flowInfo);
            CreateEngineActivation(flowInfo, document);
        }

        private void CreateEngineActivation(FlowXamlInfo flowInfo, FlowDocument document)
        {
            // A null XamlObjectId is looked up as Guid.Empty. When no xaml is found, nothing is
            // created.
            var xaml = _xamlComponentRepository.Value.Get(flowInfo.XamlObjectId ?? Guid.Empty);
            if (xaml == null)
                return;

            var wdDbHelper = _dependencyResolver.Get<IWdDbHelper>();

            // Only the first trigger parameter is read. It must be an expression builder with a
            // non-empty Dto, or no activation is created.
            var paramExressionBuilder =
                document.Trigger.Parameters.FirstOrDefault() as FlowItemParameterExpressionBuilder;
            if (paramExressionBuilder?.Dto == null || paramExressionBuilder.Dto.Count <= 0)
                return;

            // Each Dto entry becomes an array of strings: one per value that is an expression
            // builder, taken from that builder's first static value. Values of other types are
            // dropped, and a null value list gives an empty array. For example, key "Interval"
            // holding one builder with static value 2 gives ["2"].
            var parameters = paramExressionBuilder.Dto.ToDictionary(
                p => p.Key,
                p => p.Value?.OfType<FlowItemParameterExpressionBuilder>().Select(v => v.StaticValues.FirstOrDefault()?.Value?.ToString()).ToArray() ?? Array.Empty<string>());

            // A missing key gives an empty array, so the helpers below never get null for an
            // absent setting.
            string[] TryGetParam(string property)
            {
                return parameters.TryGetValue(property, out var val) ? val : Array.Empty<string>();
            }

            ;

            // Only the first string is parsed. A missing, null or non-numeric value yields 0, so
            // "3" gives 3 and "abc" gives 0.
            int TryGetIntParam(string property)
            {
                var arr = TryGetParam(property);
                return int.TryParse(arr?.FirstOrDefault(), out var res) ? res : 0;
            }

            ;

            // An unparseable or missing value yields null. CreateSchedule then leaves the matching
            // StartFrom or EndAfter unset.
            DateTime? TryGetDateTimeParam(string property)
            {
                var arr = TryGetParam(property);
                return DateTime.TryParse(arr?.FirstOrDefault(), out var res) ? (DateTime?) res : null;
            }

            ;

            // The enum is built from the parsed number with Enum.ToObject, which does not require
            // a defined member. A missing setting maps to the member whose value is 0.
            TEnum TryGetEnumParam<TEnum>(string property) where TEnum : Enum
            {
                return (TEnum) Enum.ToObject(typeof(TEnum), TryGetIntParam(property));
            }

            ;

            // Keys are the Schedule property names, plus fixed keys for the nested RepeatDay and
            // RepeatDate parts. EndAfter and Interval always receive a number here (0 when
            // missing), so their HasValue checks later are true on this path. DaysOfWeek keeps
            // only entries that parse as integers, e.g. ["1","x","5"] becomes Monday and Friday.
            var scheduleInput = new Schedule
            {
                Last = TryGetDateTimeParam(nameof(Schedule.Last)),
                Cycle = TryGetEnumParam<ScheduleFrequency>(nameof(Schedule.Cycle)),
                EndAfter = TryGetIntParam(nameof(Schedule.EndAfter)),
                EndMode = TryGetEnumParam<CycleType>(nameof(Schedule.EndMode)),
                Interval = TryGetIntParam(nameof(Schedule.Interval)),
                Start = TryGetDateTimeParam(nameof(Schedule.Start)),
                RepeatDay = new ScheduleRepeatDay
                {
                    DayOfWeek = TryGetEnumParam<DayOfWeek>("RepeatDayWeekDay"),
                    Month = TryGetIntParam("RepeatDayMonth"),
                    Ordinal = TryGetEnumParam<ScheduleOrder>("RepeatDayOrdinal")
                },
                RepeatDate = new ScheduleRepeatDate()
                {
                    Month = TryGetIntParam("RepeatDateMonth"),
                    Day = TryGetIntParam("RepeatDateDay")
                },
                RepeatType = TryGetEnumParam<ScheduleRepeatType>(nameof(Schedule.RepeatType)),
                DaysOfWeek = TryGetParam(nameof(Schedule.DaysOfWeek))?.Where(x => int.TryParse(x, out _)).Select(x => (DayOfWeek) int.Parse(x)).ToList()
            };

            Guid fragmentedId;
            // Each call creates an activation with a fresh ID and one task on the start engine.
            // The task's WorkflowId is the fragment ID when TryGetFragmentId finds one for the
            // xaml ID; otherwise it is the xaml ID itself.
            var activationDefinition = new ActivationDefinition(Guid.NewGuid())
                                       {
                                           ActivationName = GetActivationName(flowInfo),
                                           Tasks = new[]
                                                   {
                                                       new TaskDefinition
                                                       {
                                                           EngineID = _startWorkflowEngineId,
                                                           ActivationParms = new WorkflowFactoryData
                                                                            {
                                                                                WorkflowId = wdDbHelper.TryGetFragmentId("PLSLComponentClassBase", xaml.Id, out fragmentedId) ? fragmentedId : xaml.Id,
                                                                                WorkflowName = xaml.Name
                                                                            },
                                                           WorkerType = "Valnonex.ServiceRepository.Common.Engines.WorkflowWorker"
                                                       }
                                                   },
                                           Schedules = CreateSchedule(scheduleInput)
                                       };

            _engineActivationCreator.Value.StoreActivation(activationDefinition, "activationParms");
            // The activation is stored before the time zone update, because that update finds the
            // schedule row by the activation ID and would match nothing earlier. No update happens
            // when no start is set or the chosen Timezone number has no entry in the pickup data,
            // and a missing parameter reads as 0.
            if (scheduleInput.Start.HasValue && wdDbHelper.GetPickupData("SPSLocationPickupTimeZone", "Value", "TimeZoneId").TryGetValue(TryGetIntParam("Timezone"), out var timezone))
                UpdateTimezoneAndLocalRun(activationDefinition.ActivationID, timezone, scheduleInput.Start);
        }

        /// <summary>
        /// FindSystemTimeZoneById throws when the host does not know the zone ID taken from the
        /// pickup data.
        /// </summary>
        private void UpdateTimezoneAndLocalRun(Guid activationId, string timezone, DateTime? start)
        {
            var tz = TimeZoneInfo.FindSystemTimeZoneById(timezone);
            // Only the hour and minute of the start are kept, pinned to 1970-01-01, so Runtime
            // holds a time of day. A start of 14:30 in a zone at UTC+2 (with no daylight saving on
            // that date) gives 12:30 UTC. It is called only when a start is set.
            var localRun = DateTime.Parse($"1970-01-01T{start:HH:mm}");
            var run = TimeZoneInfo.ConvertTimeToUtc(localRun, tz);

            // All schedule rows whose activation column equals the new activation ID get three
            // literal values. These are the zone ID, the start as HH:mm, and the UTC run time in
            // DateTime's default string form, which follows the current culture.
            _dbProvider.Update("PLBEActivationClassSchedule",
                "TimeZone, RunTimeLocal, Runtime",
                $"'{timezone}' as TimeZone, '{start:HH:mm}' as RunTimeLocal, '{run}' as Runtime",
                $"[UsedInTypePLBEActivationType]='{activationId}'");
        }

        /// <summary>
        /// Start and Last keep their ticks but are re-tagged as UTC without conversion, so a 09:00
        /// start stays 09:00 and is marked UTC. EndMode becomes CycleLimit and EndAfter becomes
        /// MaxCycle. The result is always a one-element array.
        /// </summary>
        public static ScheduleDefinition[] CreateSchedule(Schedule scheduleInput)
        {
            var scheduleDefinition = ScheduleDefinition.Create(CreateScheduleType(scheduleInput.Cycle, scheduleInput.RepeatType));
            scheduleDefinition.Name = "Schedule";
            if (scheduleInput.Start.HasValue)
                scheduleDefinition.StartFrom = new DateTime(scheduleInput.Start.Value.Ticks, DateTimeKind.Utc);
            scheduleDefinition.CycleLimit = scheduleInput.EndMode;
            if (scheduleInput.Last.HasValue)
                scheduleDefinition.EndAfter = new DateTime(scheduleInput.Last.Value.Ticks, DateTimeKind.Utc);
            if (scheduleInput.EndAfter.HasValue)
                scheduleDefinition.MaxCycle = scheduleInput.EndAfter.Value;
            FillCycleInterval(scheduleDefinition, scheduleInput);
            return new[] {scheduleDefinition};
        }

        /// <summary>
        /// When Interval is null, nothing below is set, including the weekly days. Types not
        /// matched keep the defaults from ScheduleDefinition.Create.
        /// </summary>
        private static void FillCycleInterval(ScheduleDefinition scheduleDefinition, Schedule scheduleInput)
        {
            if (!scheduleInput.Interval.HasValue)
                return;

            switch (scheduleDefinition)
            {
                // The interval means days for daily schedules, minutes for by-time schedules, and
                // weeks or months for the cases below. The yearly cases ignore its value.
                case DailyDefinition daily:
                    daily.DaysPeriod = scheduleInput.Interval.Value;
                    break;
                case ByTimeDefinition byTime:
                    byTime.MinutesPeriod = scheduleInput.Interval.Value;
                    break;
                // Interval 2 with DaysOfWeek [Monday, Friday] sets WeeksPeriod to 2 and flags both
                // of those days in WeekDays.
                case WeeklyDefinition weekly:
                    weekly.WeeksPeriod = scheduleInput.Interval.Value;
                    if (scheduleInput.DaysOfWeek != null)
                        foreach (var day in scheduleInput.DaysOfWeek)
                            weekly.WeekDays[day] = true;
                    break;
                case MonthlyDayDefinition monthlyDay:
                    monthlyDay.MonthPeriod = scheduleInput.Interval.Value;
                    // A missing repeat day becomes 0.
                    monthlyDay.DayOfMonth = scheduleInput.RepeatDate.Day.GetValueOrDefault();
                    break;
                case MonthlyWeekDefinition monthlyWeek:
                    monthlyWeek.MonthPeriod = scheduleInput.Interval.Value;
                    // The ordinal is cast straight across. ActivationDay is the DayOfWeek number
                    // minus one, so Tuesday (2) gives GenericDay value 1; a missing day counts as
                    // 0 before the subtraction.
                    monthlyWeek.DayNumber = (GenericNumber?) scheduleInput.RepeatDay.Ordinal ?? 0;
                    monthlyWeek.ActivationDay = (GenericDay) (scheduleInput.RepeatDay.DayOfWeek ?? 0) - 1;
                    break;
                case YearlyDayDefinition yearlyDay:
                    yearlyDay.DayOfMonth = scheduleInput.RepeatDate.Day.GetValueOrDefault();
                    // The input month is shifted up by one, so 0 gives NumberOfMonth 1 and 11
                    // gives 12.
                    yearlyDay.NumberOfMonth = scheduleInput.RepeatDate.Month.GetValueOrDefault() + 1;
                    break;
                case YearlyWeekDefinition yearlyWeek:
                    yearlyWeek.DayNumber = (GenericNumber?) scheduleInput.RepeatDay.Ordinal ?? 0;
                    yearlyWeek.ActivationDay = (GenericDay) (scheduleInput.RepeatDay.DayOfWeek ?? 0) - 1;
                    // Here the month comes from RepeatDay, not RepeatDate, with the same +1 shift
                    // as the yearly-day case.
                    yearlyWeek.NumberOfMonth = scheduleInput.RepeatDay.Month.GetValueOrDefault() + 1;
                    break;
            }
        }

        /// <summary>
        /// For a flow named Invoices with an empty suffix, this gives "Schedule for Workflow
        /// Invoices " followed by the flow's ID.
        /// </summary>
        public static string GetActivationName(FlowInfo flowInfo, string suffix = "")
            => $"Schedule for Workflow {flowInfo.Name} {flowInfo.Id}{suffix}";

        /// <summary>
        /// Monthly and Yearly are split by RepeatType: RepeatDate gives the day-of-month variant
        /// and RepeatDay the weekday variant. Any other frequency, or Monthly/Yearly with neither
        /// repeat type, falls through and casts the frequency's number to ScheduleType. A null
        /// cycle casts 0.
        /// </summary>
        private static ScheduleType CreateScheduleType(ScheduleFrequency? cycle, ScheduleRepeatType? repeatType)
        {
            if (cycle.HasValue)
            {
                switch (cycle.Value)
                {
                    case ScheduleFrequency.Monthly:
                        if( repeatType == ScheduleRepeatType.RepeatDate)
                            return ScheduleType.MonthlyDay;
                        if( repeatType == ScheduleRepeatType.RepeatDay)
                            return ScheduleType.MonthlyWeek;
                        break;
                    case ScheduleFrequency.Yearly:
                        if( repeatType == ScheduleRepeatType.RepeatDate)
                            return ScheduleType.YearlyDay;
                        if( repeatType == ScheduleRepeatType.RepeatDay)
                            return ScheduleType.YearlyWeek;
                        break;
                }
            }
            return (ScheduleType) cycle.GetValueOrDefault();
        }
    }
}
