/*
 * Wraps the SPSCommonClassBase table, which carries a status, validity dates and the
 * organizational unit, cost center and location ids. Each property passes straight through to an
 * Adapter column. SoftwareEntityBehavior reads OU, Location and CostCenter from it to check
 * tenancy and to look for duplicate software.
 */
using System.Diagnostics.CodeAnalysis;
using System;
using Valnonex.Persistence.Contracts;

namespace Valnonex.LicenseManager.BizLogic.Entites
{
    [ExcludeFromCodeCoverage]
    public class CommonClassFragment : DbFragment
    {
        public const string TableName = "SPSCommonClassBase";

        public CommonClassFragment()
            : base(TableName)
        {
        }

        /// <summary>
        /// The property is named Status but reads and writes the State column.
        /// </summary>
        public int Status
        {
            get
            {
                return Adapter.GetValue<int>("State");
            }
            set
            {
                Adapter.SetValue<int>("State", value);
            }
        }

        /// <summary>
        /// Typed as DateTime?, so callers can set or receive null, unlike the DateTime properties
        /// of BaseLicenseFragment.
        /// </summary>
        public virtual DateTime? ValidFrom
        {
            get
            {
                return Adapter.GetValue<DateTime?>("ValidFrom");
            }
            set
            {
                Adapter.SetValue<DateTime?>("ValidFrom", value);
            }
        }

        public virtual DateTime? ValidUntil
        {
            get
            {
                return Adapter.GetValue<DateTime?>("ValidUntil");
            }
            set
            {
                Adapter.SetValue<DateTime?>("ValidUntil", value);
            }
        }

        /// <summary>
        /// Software validation rejects Guid.Empty here and requires the value to equal the tenant
        /// organizational unit that MultiTenancyManager returns for it.
        /// </summary>
        public virtual Guid OU
        {
            get
            {
                return Adapter.GetValue<Guid>("OU");
            }
            set
            {
                Adapter.SetValue<Guid>("OU", value);
            }
        }

        public virtual Guid CostCenter
        {
            get
            {
                return Adapter.GetValue<Guid>("CostCenter");
            }
            set
            {
                Adapter.SetValue<Guid>("CostCenter", value);
            }
        }

        public virtual Guid Location
        {
            get
            {
                return Adapter.GetValue<Guid>("Location");
            }
            set
            {
                Adapter.SetValue<Guid>("Location", value);
            }
        }
    }
}
