/*
 * Exposes the incident-only values of an activity as typed properties keyed by string through the
 * DbFragment adapter, for the table in TableName.
 */
using System;
using Valnonex.Persistence.Contracts;

namespace Valnonex.ServiceManager.BizLogic.Entities
{
    public class ActivityIncidentFragment : DbFragment
    {
        public const string TableName = "SPSActivityClassIncident";

        public ActivityIncidentFragment()
            : base(TableName)
        { }

        /// <summary>
        /// QuickCall, Asset, AssetAffected and ServiceAffected are non-nullable Guids, so none of
        /// them can hold null.
        /// </summary>
        public Guid QuickCall
        {
            get { return Adapter.GetValue<Guid>("QuickCall"); }
            set { Adapter.SetValue("QuickCall", value); }
        }

        public Guid Asset
        {
            get { return Adapter.GetValue<Guid>("Asset"); }
            set { Adapter.SetValue("Asset", value); }
        }

        public Guid AssetAffected
        {
            get { return Adapter.GetValue<Guid>("AssetAffected"); }
            set { Adapter.SetValue("AssetAffected", value); }
        }

        public Guid ServiceAffected
        {
            get { return Adapter.GetValue<Guid>("ServiceAffected"); }
            set { Adapter.SetValue("ServiceAffected", value); }
        }

        /// <summary>
        /// Callback is free text stored as given; EntryBy is a raw int with no range check.
        /// </summary>
        public string Callback
        {
            get { return Adapter.GetValue<string>("Callback"); }
            set { Adapter.SetValue("Callback", value); }
        }

        public int EntryBy
        {
            get { return Adapter.GetValue<int>("EntryBy"); }
            set { Adapter.SetValue("EntryBy", value); }
        }
    }
}
