/*
 * Maps one row of SPSAssetClassLicenseReservation; a license reaches all its rows through
 * LicenseInventoryRecord.ReservartionFragments.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Valnonex.Persistence.Contracts;

namespace Valnonex.LicenseManager.BizLogic.Entites
{
    /// <summary>
    /// Database fragment for one reservation of a license (a multi-fragment class).
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class LicenseReservationFragment : DbFragment
    {
        public const string TableName = "SPSAssetClassLicenseReservation";

        public LicenseReservationFragment()
            : base(TableName)
        {
        }

        /// <summary>
        /// Target is a non-nullable Guid, read and written through Adapter under the column Target.
        /// </summary>
        public Guid Target
        {
            get { return Adapter.GetValue<Guid>("Target"); }
            set { Adapter.SetValue<Guid>("Target", value); }
        }
    }
}
