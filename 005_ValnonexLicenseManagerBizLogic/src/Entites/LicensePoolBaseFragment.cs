/*
 * Maps the LCMLicensePoolClassBase table. Name is a string column, read and written through
 * Adapter. The usage sets and Licenses are read-only relation lists of object IDs, returned by
 * Adapter.GetRelations.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Valnonex.Persistence.Contracts;

namespace Valnonex.LicenseManager.BizLogic.Entites
{
    /// <summary>
    /// Database fragment for the base data of a license pool; the usage sets are the relations OUs, Locations and CostCenters.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class LicensePoolBaseFragment : DbFragment
    {
        public const string TableName = "LCMLicensePoolClassBase";

        public LicensePoolBaseFragment()
            : base(TableName)
        {
        }

        public string Name
        {
            get { return Adapter.GetValue<string>("Name"); }
            set { Adapter.SetValue<string>("Name", value); }
        }

        /// <summary>
        /// The property names differ from the relation keys: UsageOrgUnits reads OUs,
        /// UsageLocations reads Locations and UsageCostCenters reads CostCenters, so search by the
        /// key when tracing the data. No setter exists for any relation here.
        /// </summary>
        public IEnumerable<Guid> UsageOrgUnits
        {
            get { return Adapter.GetRelations("OUs"); }
        }

        public IEnumerable<Guid> UsageLocations
        {
            get { return Adapter.GetRelations("Locations"); }
        }

        public IEnumerable<Guid> UsageCostCenters
        {
            get { return Adapter.GetRelations("CostCenters"); }
        }

        public IEnumerable<Guid> Licenses
        {
            get { return Adapter.GetRelations("Licenses"); }
        }
    }
}
