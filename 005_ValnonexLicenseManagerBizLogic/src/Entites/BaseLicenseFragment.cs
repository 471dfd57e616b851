/*
 * Exposes the validity window and base-license reference of a license from
 * SPSAssetClassLicenseBaseLicense; all three properties are virtual and map to same-named columns
 * through Adapter.
 */
using System.Diagnostics.CodeAnalysis;
using Valnonex.Persistence.Contracts;
using System;

namespace Valnonex.LicenseManager.BizLogic.Entites
{
    [ExcludeFromCodeCoverage]
    public class BaseLicenseFragment : DbFragment
    {
        public const string TableName = "SPSAssetClassLicenseBaseLicense";

        public BaseLicenseFragment()
            : base(TableName)
        {
        }

        /// <summary>
        /// This is a plain DateTime, unlike the nullable ValidFrom and ValidUntil on
        /// CommonClassFragment, so the adapter value is requested as DateTime rather than
        /// DateTime?.
        /// </summary>
        public virtual DateTime ValidUntil
        {
            get
            {
                return Adapter.GetValue<DateTime>("ValidUntil");
            }
            set
            {
                Adapter.SetValue<DateTime>("ValidUntil", value);
            }
        }

        public virtual DateTime ValidFrom
        {
            get
            {
                return Adapter.GetValue<DateTime>("ValidFrom");
            }
            set
            {
                Adapter.SetValue<DateTime>("ValidFrom", value);
            }
        }

        public virtual Guid BaseLicense
        {
            get
            {
                return Adapter.GetValue<Guid>("BaseLicense");
            }
            set
            {
                Adapter.SetValue<Guid>("BaseLicense", value);
            }
        }
    }
}
