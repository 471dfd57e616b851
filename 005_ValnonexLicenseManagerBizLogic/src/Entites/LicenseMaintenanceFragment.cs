/*
 * Maps the SPSAssetClassLicenseMaintenance table onto typed properties. Every getter and setter
 * goes through Adapter with the column name as a string key, so the key, not the property name,
 * decides which column is read or written.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Valnonex.Persistence.Contracts;

namespace Valnonex.LicenseManager.BizLogic.Entites
{
    /// <summary>
    /// Database fragment for the maintenance and subscription data of a license; unset dates read as DateTime.MinValue.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class LicenseMaintenanceFragment : DbFragment
    {
        public const string TableName = "SPSAssetClassLicenseMaintenance";

        /// <summary>
        /// Hands TableName to DbFragment so the fragment carries the name of its table.
        /// </summary>
        public LicenseMaintenanceFragment()
            : base(TableName)
        {
        }

        public DateTime ValidFrom
        {
            get { return Adapter.GetValue<DateTime>("ValidFrom"); }
            set { Adapter.SetValue<DateTime>("ValidFrom", value); }
        }

        public DateTime ValidUntil
        {
            get { return Adapter.GetValue<DateTime>("ValidUntil"); }
            set { Adapter.SetValue<DateTime>("ValidUntil", value); }
        }

        /// <summary>
        /// Settings is a plain int column, read and written as it is; this class gives its value no
        /// meaning.
        /// </summary>
        public int Settings
        {
            get { return Adapter.GetValue<int>("Settings"); }
            set { Adapter.SetValue<int>("Settings", value); }
        }

        public bool ExpirationMailSent
        {
            get { return Adapter.GetValue<bool>("ExpirationMailSent"); }
            set { Adapter.SetValue<bool>("ExpirationMailSent", value); }
        }

        /// <summary>
        /// Read and written as Guid?, so this property can carry null as well as a Guid, unlike the
        /// other properties of this class.
        /// </summary>
        public Guid? ExpirationMailRecipient
        {
            get { return Adapter.GetValue<Guid?>("ExpirationMailRecipient"); }
            set { Adapter.SetValue<Guid?>("ExpirationMailRecipient", value); }
        }
    }
}
