/*
 * Exposes a license asset record of type SPSAssetTypeLicense as typed fragments. Each property
 * asks the record's Adapter for one fragment class. Asset, order, inventory, maintenance and state
 * data come back as single fragments. Base licenses and reservations come back as DbMultiFragment
 * collections, since one license can have several rows of those classes. The record holds no data
 * of its own; every read goes through Adapter.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Valnonex.Persistence.Contracts;

namespace Valnonex.LicenseManager.BizLogic.Entites
{
    /// <summary>
    /// Database record of type SPSAssetTypeLicense (a license asset).
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class LicenseInventoryRecord : DbRecord
    {
        public const string TypeName = "SPSAssetTypeLicense";

        public AssetFragment AssetFragment
        {
            get { return Adapter.GetFragment<AssetFragment>(); }
        }

        public AssetOrderFragment OrderFragment
        {
            get { return Adapter.GetFragment<AssetOrderFragment>(); }
        }

        public LicenseInventoryFragment LicenseInventoryFragment
        {
            get { return Adapter.GetFragment<LicenseInventoryFragment>(); }
        }

        public LicenseMaintenanceFragment LicenseMaintenanceFragment
        {
            get { return Adapter.GetFragment<LicenseMaintenanceFragment>(); }
        }

        public LicenseStateFragment LicenseStateFragment
        {
            get { return Adapter.GetFragment<LicenseStateFragment>(); }
        }

        /// <summary>
        /// Base licenses are a multi-fragment, so one license can list several base license rows.
        /// </summary>
        public DbMultiFragment<BaseLicenseFragment> BaseLicenseFragments
        {
            get { return Adapter.GetMultiFragment<BaseLicenseFragment>(); }
        }

        /// <summary>
        /// ReservartionFragments, spelled as it stands, returns the LicenseReservationFragment rows
        /// of the license; each row holds one reservation Target.
        /// </summary>
        public DbMultiFragment<LicenseReservationFragment> ReservartionFragments
        {
            get { return Adapter.GetMultiFragment<LicenseReservationFragment>(); }
        }
    }
}
