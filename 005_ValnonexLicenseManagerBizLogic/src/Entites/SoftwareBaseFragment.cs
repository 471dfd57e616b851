/*
 * Maps the SPSSoftwareClassBase table. Scalar columns are read and written through
 * Adapter.GetValue and SetValue, while relation lists are read-only object ID sets from
 * Adapter.GetRelations. Several property names differ from their keys, so the string key decides
 * which column or relation a property reaches. A SoftwareRecord reaches this fragment through its
 * SoftwareBase property.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Valnonex.Persistence.Contracts;

namespace Valnonex.LicenseManager.BizLogic.Entites
{
    /// <summary>
    /// Database fragment for the base data of a software product; Supplier is the column Manufacturer.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class SoftwareBaseFragment : DbFragment
    {
        public const string TableName = "SPSSoftwareClassBase";

        public SoftwareBaseFragment()
            : base(TableName)
        {
        }

        public string Name
        {
            get { return Adapter.GetValue<string>("Name"); }
            set { Adapter.SetValue<string>("Name", value); }
        }

        public string Version
        {
            get { return Adapter.GetValue<string>("Version"); }
            set { Adapter.SetValue<string>("Version", value); }
        }

        public Guid Supplier
        {
            get { return Adapter.GetValue<Guid>("Manufacturer"); }
            set { Adapter.SetValue<Guid>("Manufacturer", value); }
        }

        public Guid LicenseModel
        {
            get { return Adapter.GetValue<Guid>("LicenseModel"); }
            set { Adapter.SetValue<Guid>("LicenseModel", value); }
        }

        /// <summary>
        /// EntitlementPeriod is an int? while ProductGroup is a plain int, so only the period can
        /// carry null.
        /// </summary>
        public int? EntitlementPeriod
        {
            get { return Adapter.GetValue<int?>("EntitlementPeriod"); }
            set { Adapter.SetValue<int?>("EntitlementPeriod", value); }
        }

        public bool NonSpecificVersion
        {
            get { return Adapter.GetValue<bool>("NonSpecificVersion"); }
            set { Adapter.SetValue<bool>("NonSpecificVersion", value); }
        }

        public int ProductGroup
        {
            get { return Adapter.GetValue<int>("ProductGroup"); }
            set { Adapter.SetValue<int>("ProductGroup", value); }
        }

        /// <summary>
        /// ReportedBy reads the InventoryApplication relation, not one named ReportedBy.
        /// </summary>
        public IEnumerable<Guid> ReportedBy
        {
            get { return Adapter.GetRelations("InventoryApplication"); }
        }

        /// <summary>
        /// IncludedIntoSuiteByTheUser and SuiteSoftwareByTheUser are two separate relations; this
        /// class does nothing to keep them in step with each other.
        /// </summary>
        public IEnumerable<Guid> IncludedIntoSuiteByTheUser
        {
            get { return Adapter.GetRelations("IncludedIntoSuiteByTheUser"); }
        }

        public IEnumerable<Guid> SuiteSoftwareByTheUser
        {
            get { return Adapter.GetRelations("SuiteSoftwareByTheUser"); }
        }

        /// <summary>
        /// LicensesValidFor, LicensesValidFrom and Licenses are three separate relations, none with
        /// a setter in this class.
        /// </summary>
        public IEnumerable<Guid> LicensesValidFor
        {
            get { return Adapter.GetRelations("LicensesValidFor"); }
        }

        public IEnumerable<Guid> LicensesValidFrom
        {
            get { return Adapter.GetRelations("LicensesValidFrom"); }
        }

        public IEnumerable<Guid> Licenses
        {
            get { return Adapter.GetRelations("Licenses"); }
        }

        /// <summary>
        /// SourceInDemandRule and TargetInDemandRule are read from relations of the same names,
        /// each as a set of object IDs.
        /// </summary>
        public IEnumerable<Guid> SourceInDemandRule
        {
            get { return Adapter.GetRelations("SourceInDemandRule"); }
        }

        public IEnumerable<Guid> TargetInDemandRule
        {
            get { return Adapter.GetRelations("TargetInDemandRule"); }
        }
    }
}
