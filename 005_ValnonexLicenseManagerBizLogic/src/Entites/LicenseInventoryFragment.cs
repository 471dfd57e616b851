/*
 * Maps the licence data of a licence asset onto its table, reading and writing each column through
 * the fragment's Adapter. Most properties share their column's name. LicenseID instead reads the
 * ID column and is read-only, and RestrictedOnDevices reads the OemComputers relation. The fields
 * cover the licensed software, type, a purchased count with an infinite flag, the pool, two
 * mail-sent flags and a nullable usage validity window.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Valnonex.Persistence.Contracts;

namespace Valnonex.LicenseManager.BizLogic.Entites
{
    /// <summary>
    /// Database fragment for the license data of a license asset; LicenseID is the fragment ID that base licenses point at.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class LicenseInventoryFragment : DbFragment
    {
        public const string TableName = "SPSAssetClassLicense";

        public LicenseInventoryFragment()
            : base(TableName)
        {
        }

        /// <summary>
        /// Has no setter. The value is read from column ID, whose name differs from the property
        /// name.
        /// </summary>
        public Guid LicenseID
        {
            get { return Adapter.GetValue<Guid>("ID"); }
        }

        public Guid Software
        {
            get { return Adapter.GetValue<Guid>("Software"); }
            set { Adapter.SetValue<Guid>("Software", value); }
        }

        public int Type
        {
            get { return Adapter.GetValue<int>("Type"); }
            set { Adapter.SetValue<int>("Type", value); }
        }

        public int PurchasedCount
        {
            get { return Adapter.GetValue<int>("PurchasedCount"); }
            set { Adapter.SetValue<int>("PurchasedCount", value); }
        }

        /// <summary>
        /// This class does not link the flag to PurchasedCount; both are stored as they are set.
        /// </summary>
        public bool PurchasedCountInfinite
        {
            get { return Adapter.GetValue<bool>("PurchasedCountInfinite"); }
            set { Adapter.SetValue<bool>("PurchasedCountInfinite", value); }
        }

        public Guid LicensePool
        {
            get { return Adapter.GetValue<Guid>("LicensePool"); }
            set { Adapter.SetValue<Guid>("LicensePool", value); }
        }

        public bool ProvisionMailSent
        {
            get { return Adapter.GetValue<bool>("ProvisionMailSent"); }
            set { Adapter.SetValue<bool>("ProvisionMailSent", value); }
        }

        public bool ExpirationMailSent
        {
            get { return Adapter.GetValue<bool>("ExpirationMailSent"); }
            set { Adapter.SetValue<bool>("ExpirationMailSent", value); }
        }

        /// <summary>
        /// UsageValidFrom and UsageValidUntil are both nullable, so either bound of the window may
        /// be left unset.
        /// </summary>
        public DateTime? UsageValidFrom
        {
            get { return Adapter.GetValue<DateTime?>("UsageValidFrom"); }
            set { Adapter.SetValue<DateTime?>("UsageValidFrom", value); }
        }

        public DateTime? UsageValidUntil
        {
            get { return Adapter.GetValue<DateTime?>("UsageValidUntil"); }
            set { Adapter.SetValue<DateTime?>("UsageValidUntil", value); }
        }

        /// <summary>
        /// The relation it reads, OemComputers, has a different name from the property, and no
        /// setter is offered.
        /// </summary>
        public IEnumerable<Guid> RestrictedOnDevices
        {
            get { return Adapter.GetRelations("OemComputers"); }
        }
    }
}
