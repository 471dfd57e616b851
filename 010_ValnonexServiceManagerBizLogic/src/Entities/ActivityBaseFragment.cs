/*
 * Exposes the shared fields of an activity record as typed properties, each reading and writing
 * one string-keyed value through the Adapter inherited from DbFragment. The fragment is bound to
 * the table name passed to the base constructor and declares no fields of its own.
 * ActivityBaseRecord hands this fragment out. The SLA and OLA escalation classes read the contract
 * ids and start dates from it and write the computed reaction and solution points back.
 */
using System;
using Valnonex.Persistence.Contracts;

namespace Valnonex.ServiceManager.BizLogic.Entities
{
    /// <summary>
    /// Properties differ only in key and type; the key string, not the property name, decides which
    /// stored value is touched.
    /// </summary>
    public class ActivityBaseFragment : DbFragment
    {
        /// <summary>
        /// Hands TableName to the DbFragment constructor, the only place this fragment names its
        /// table.
        /// </summary>
        public ActivityBaseFragment()
            : base(TableName)
        { }

        /// <summary>
        /// As a public const, its value is compiled into every caller that reads it, so changing it
        /// means rebuilding those callers.
        /// </summary>
        public const string TableName = "SPSActivityClassBase";

        public string Subject
        {
            get { return Adapter.GetValue<string>("Subject"); }
            set { Adapter.SetValue("Subject", value); }
        }

        /// <summary>
        /// Impact, Urgency, ErrorType, TaskType and Priority are plain ints; nothing here checks a
        /// range, so any stored value passes through.
        /// </summary>
        public int Impact
        {
            get { return Adapter.GetValue<int>("Impact"); }
            set { Adapter.SetValue("Impact", value); }
        }

        public int Urgency
        {
            get { return Adapter.GetValue<int>("Urgency"); }
            set { Adapter.SetValue("Urgency", value); }
        }

        public int ErrorType
        {
            get { return Adapter.GetValue<int>("ErrorType"); }
            set { Adapter.SetValue("ErrorType", value); }
        }

        public int TaskType
        {
            get { return Adapter.GetValue<int>("TaskType"); }
            set { Adapter.SetValue("TaskType", value); }
        }

        public int Priority
        {
            get { return Adapter.GetValue<int>("Priority"); }
            set { Adapter.SetValue("Priority", value); }
        }

        /// <summary>
        /// Description and Solution drop the HTML suffix of their keys. Renaming the property
        /// leaves storage alone; editing the key string does not.
        /// </summary>
        public string Description
        {
            get { return Adapter.GetValue<string>("DescriptionHTML"); }
            set { Adapter.SetValue("DescriptionHTML", value); }
        }

        public string Solution
        {
            get { return Adapter.GetValue<string>("SolutionHTML"); }
            set { Adapter.SetValue("SolutionHTML", value); }
        }

        /// <summary>
        /// Category, Initiator, SLA and the other non-nullable Guid properties cannot hold null,
        /// while Creator and OLA are declared Guid? and can.
        /// </summary>
        public Guid Category
        {
            get { return Adapter.GetValue<Guid>("Category"); }
            set { Adapter.SetValue("Category", value); }
        }

        public Guid Initiator
        {
            get { return Adapter.GetValue<Guid>("Initiator"); }
            set { Adapter.SetValue("Initiator", value); }
        }

        public Guid? Creator
        {
            get { return Adapter.GetValue<Guid?>("Creator"); }
            set { Adapter.SetValue("Creator", value); }
        }

        /// <summary>
        /// SlaEscalation reads this as its contract id, widened to Guid?, so it is never null
        /// there, unlike OLA.
        /// </summary>
        public Guid SLA
        {
            get { return Adapter.GetValue<Guid>("SLA"); }
            set { Adapter.SetValue("SLA", value); }
        }

        /// <summary>
        /// OlaEscalation reads this as its contract id; a null passes straight through to its
        /// caller.
        /// </summary>
        public Guid? OLA
        {
            get { return Adapter.GetValue<Guid?>("OLA"); }
            set { Adapter.SetValue("OLA", value); }
        }

        public DateTime ProcessUntilDate
        {
            get { return Adapter.GetValue<DateTime>("ProcessUntilDate"); }
            set { Adapter.SetValue("ProcessUntilDate", value); }
        }

        public bool ResubmissionDateNotified
        {
            get { return Adapter.GetValue<bool>("ResubmissionDateNotified"); }
            set { Adapter.SetValue("ResubmissionDateNotified", value); }
        }

        public bool NotifyResponsible
        {
            get { return Adapter.GetValue<bool>("NotifyResponsible"); }
            set { Adapter.SetValue("NotifyResponsible", value); }
        }

        /// <summary>
        /// SlaEscalation returns this as its start date, so changing it shifts the base of the SLA
        /// computation.
        /// </summary>
        public DateTime CreatedDate
        {
            get { return Adapter.GetValue<DateTime>("CreatedDate"); }
            set { Adapter.SetValue("CreatedDate", value); }
        }

        public int PausedMinutes
        {
            get { return Adapter.GetValue<int>("PausedMinutes"); }
            set { Adapter.SetValue("PausedMinutes", value); }
        }

        /// <summary>
        /// OlaEscalation returns this as its start date; unlike CreatedDate it can be null.
        /// </summary>
        public DateTime? OlaStartDate
        {
            get { return Adapter.GetValue<DateTime?>("OlaStartDate"); }
            set { Adapter.SetValue("OlaStartDate", value); }
        }

        public int OlaPausedMinutes
        {
            get { return Adapter.GetValue<int>("OlaPausedMinutes"); }
            set { Adapter.SetValue("OlaPausedMinutes", value); }
        }

        public bool ReactionTimeEscalated
        {
            get { return Adapter.GetValue<bool>("ReactionTimeEscalated"); }
            set { Adapter.SetValue("ReactionTimeEscalated", value); }
        }

        public bool SolutionTimeEscalated
        {
            get { return Adapter.GetValue<bool>("SolutionTimeEscalated"); }
            set { Adapter.SetValue("SolutionTimeEscalated", value); }
        }

        /// <summary>
        /// ReactionPoint and SolutionPoint are written by SlaEscalation. Because they are
        /// non-nullable, a null time is stored as DateTime.MinValue, and readers see MinValue for
        /// an unset point.
        /// </summary>
        public DateTime ReactionPoint
        {
            get { return Adapter.GetValue<DateTime>("ReactionPoint"); }
            set { Adapter.SetValue("ReactionPoint", value); }
        }

        public DateTime SolutionPoint
        {
            get { return Adapter.GetValue<DateTime>("SolutionPoint"); }
            set { Adapter.SetValue("SolutionPoint", value); }
        }

        /// <summary>
        /// OlaReactionPoint and OlaSolutionPoint are nullable, so OlaEscalation stores a null time
        /// as null.
        /// </summary>
        public DateTime? OlaReactionPoint
        {
            get { return Adapter.GetValue<DateTime?>("OlaReactionPoint"); }
            set { Adapter.SetValue("OlaReactionPoint", value); }
        }

        public DateTime? OlaSolutionPoint
        {
            get { return Adapter.GetValue<DateTime?>("OlaSolutionPoint"); }
            set { Adapter.SetValue("OlaSolutionPoint", value); }
        }

        public Guid RecipientRole
        {
            get { return Adapter.GetValue<Guid>("RecipientRole"); }
            set { Adapter.SetValue("RecipientRole", value); }
        }

        public Guid Recipient
        {
            get { return Adapter.GetValue<Guid>("Recipient"); }
            set { Adapter.SetValue("Recipient", value); }
        }

        public Guid TaskTemplate
        {
            get { return Adapter.GetValue<Guid>("TaskTemplate"); }
            set { Adapter.SetValue("TaskTemplate", value); }
        }

        public Guid Service
        {
            get { return Adapter.GetValue<Guid>("Service"); }
            set { Adapter.SetValue("Service", value); }
        }

        public string WorkingTimeDisplayString
        {
            get { return Adapter.GetValue<string>("WorkingTimeDisplayString"); }
            set { Adapter.SetValue("WorkingTimeDisplayString", value); }
        }

        /// <summary>
        /// QueueProfile is stored under the key Queue.
        /// </summary>
        public Guid QueueProfile
        {
            get { return Adapter.GetValue<Guid>("Queue"); }
            set { Adapter.SetValue("Queue", value); }
        }

        /// <summary>
        /// The key is spelled LatestNIRTriggerUser; the property's casing does not carry over into
        /// storage.
        /// </summary>
        public Guid LatestNirTriggerUser
        {
            get { return Adapter.GetValue<Guid>("LatestNIRTriggerUser"); }
            set { Adapter.SetValue("LatestNIRTriggerUser", value); }
        }

        public DateTime? LatestNirTriggerDate
        {
            get { return Adapter.GetValue<DateTime?>("LatestNIRTriggerDate"); }
            set { Adapter.SetValue("LatestNIRTriggerDate", value); }
        }

        public bool NewInformationReceived
        {
            get { return Adapter.GetValue<bool>("NewInformationReceived"); }
            set { Adapter.SetValue("NewInformationReceived", value); }
        }

        public string CommunicationTitle
        {
            get { return Adapter.GetValue<string>("CommunicationTitle"); }
            set { Adapter.SetValue("CommunicationTitle", value); }
        }

        public bool VisibleInServiceAvailabilityCenter
        {
            get { return Adapter.GetValue<bool>("VisibleInServiceAvailabilityCenter"); }
            set { Adapter.SetValue("VisibleInServiceAvailabilityCenter", value); }
        }
    }
}
