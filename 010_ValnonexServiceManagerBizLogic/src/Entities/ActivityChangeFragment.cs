/*
 * Adds the change-specific values of an activity as typed properties over string keys. They are
 * read and written through the DbFragment adapter for the table named by TableName.
 * ChangeRequestRecord exposes this fragment next to the activity base fragments it inherits.
 */
using System;
using Valnonex.Persistence.Contracts;

namespace Valnonex.ServiceManager.BizLogic.Entities
{
    public class ActivityChangeFragment : DbFragment
    {
        public const string TableName = "SVMActivityClassChange";

        public ActivityChangeFragment()
            : base(TableName)
        { }

        /// <summary>
        /// ChangeTemplate and Asset are non-nullable Guids, so they cannot hold null.
        /// </summary>
        public Guid ChangeTemplate
        {
            get { return Adapter.GetValue<Guid>("ChangeTemplate"); }
            set { Adapter.SetValue("ChangeTemplate", value); }
        }

        public Guid Asset
        {
            get { return Adapter.GetValue<Guid>("Asset"); }
            set { Adapter.SetValue("Asset", value); }
        }

        /// <summary>
        /// The five text properties from CostEstimation to Timeline map to keys ending in HTML,
        /// which the property names omit.
        /// </summary>
        public string CostEstimation
        {
            get { return Adapter.GetValue<string>("CostEstimationHTML"); }
            set { Adapter.SetValue("CostEstimationHTML", value); }
        }

        public string Counteractions
        {
            get { return Adapter.GetValue<string>("CounteractionsHTML"); }
            set { Adapter.SetValue("CounteractionsHTML", value); }
        }

        /// <summary>
        /// The key is spelled RequiredRessourcesHTML while the property is RequiredResources; only
        /// the key string reaches storage, so it must stay as written.
        /// </summary>
        public string RequiredResources
        {
            get { return Adapter.GetValue<string>("RequiredRessourcesHTML"); }
            set { Adapter.SetValue("RequiredRessourcesHTML", value); }
        }

        public string KnownRisks
        {
            get { return Adapter.GetValue<string>("KnownRisksHTML"); }
            set { Adapter.SetValue("KnownRisksHTML", value); }
        }

        public string RollbackStrategy
        {
            get { return Adapter.GetValue<string>("RollbackStrategyHTML"); }
            set { Adapter.SetValue("RollbackStrategyHTML", value); }
        }

        public string Timeline
        {
            get { return Adapter.GetValue<string>("TimelineHTML"); }
            set { Adapter.SetValue("TimelineHTML", value); }
        }

        /// <summary>
        /// ChangeType and ChangeClassification are raw ints with no range check here.
        /// </summary>
        public int ChangeType
        {
            get { return Adapter.GetValue<int>("ChangeType"); }
            set { Adapter.SetValue("ChangeType", value); }
        }

        public int ChangeClassification
        {
            get { return Adapter.GetValue<int>("ChangeClassification"); }
            set { Adapter.SetValue("ChangeClassification", value); }
        }

        /// <summary>
        /// The three attachment properties are plain strings with no HTML suffix on their keys.
        /// AttachmentRequiredRessources keeps that spelling in both the property and the key.
        /// </summary>
        public string AttachmentCostEstimation
        {
            get { return Adapter.GetValue<string>("AttachmentCostEstimation"); }
            set { Adapter.SetValue("AttachmentCostEstimation", value); }
        }

        public string AttachmentRequiredRessources
        {
            get { return Adapter.GetValue<string>("AttachmentRequiredRessources"); }
            set { Adapter.SetValue("AttachmentRequiredRessources", value); }
        }

        public string AttachmentTimeline
        {
            get { return Adapter.GetValue<string>("AttachmentTimeline"); }
            set { Adapter.SetValue("AttachmentTimeline", value); }
        }
    }
}
