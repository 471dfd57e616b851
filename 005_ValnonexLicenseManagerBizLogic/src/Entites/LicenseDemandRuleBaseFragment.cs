/*
 * Maps the base data of a licence demand rule onto its table. Each scalar property reads or writes
 * the column of the same name through the fragment's Adapter, and the two relation properties
 * return linked Guids read-only.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Valnonex.Persistence.Contracts;

namespace Valnonex.LicenseManager.BizLogic.Entites
{
    /// <summary>
    /// Database fragment for the base data of a license demand rule.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class LicenseDemandRuleBaseFragment : DbFragment
    {
        /// <summary>
        /// This name is passed to the base constructor, so it decides which table the fragment
        /// binds to.
        /// </summary>
        public const string TableName = "LCMLicenseDemandRuleClassBase";

        public LicenseDemandRuleBaseFragment()
            : base(TableName)
        {
        }

        public Guid DataQuery
        {
            get { return Adapter.GetValue<Guid>("DataQuery"); }
            set { Adapter.SetValue<Guid>("DataQuery", value); }
        }

        public bool CombineCondition
        {
            get { return Adapter.GetValue<bool>("CombineCondition"); }
            set { Adapter.SetValue<bool>("CombineCondition", value); }
        }

        public string EffectiveStatuses
        {
            get { return Adapter.GetValue<string>("EffectiveStatuses"); }
            set { Adapter.SetValue<string>("EffectiveStatuses", value); }
        }

        public string QuerySchemaType
        {
            get { return Adapter.GetValue<string>("QuerySchemaType"); }
            set { Adapter.SetValue<string>("QuerySchemaType", value); }
        }

        public Guid TargetSoftware
        {
            get { return Adapter.GetValue<Guid>("TargetSoftware"); }
            set { Adapter.SetValue<Guid>("TargetSoftware", value); }
        }

        public Guid LicenseModel
        {
            get { return Adapter.GetValue<Guid>("LicenseModel"); }
            set { Adapter.SetValue<Guid>("LicenseModel", value); }
        }

        /// <summary>
        /// Read-only: the getter returns the related object IDs from the Adapter, and no setter
        /// exists here to change them.
        /// </summary>
        public IEnumerable<Guid> BaseSoftware
        {
            get { return Adapter.GetRelations("BaseSoftware"); }
        }

        /// <summary>
        /// Follows the same pattern as BaseSoftware, over the FilterBySoftware relation.
        /// </summary>
        public IEnumerable<Guid> FilterBySoftware
        {
            get { return Adapter.GetRelations("FilterBySoftware"); }
        }
    }
}
