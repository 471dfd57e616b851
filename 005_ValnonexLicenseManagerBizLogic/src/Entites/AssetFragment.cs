/*
 * Exposes the asset base table: Name is read-write, while Supplier and the two relation lists are
 * read-only values obtained from Adapter.
 */
using System.Diagnostics.CodeAnalysis;
using System;
using Valnonex.Persistence.Contracts;
using System.Collections.Generic;

namespace Valnonex.LicenseManager.BizLogic.Entites
{
    [ExcludeFromCodeCoverage]
    public class AssetFragment : DbFragment
    {
        public const string TableName = "SPSAssetClassBase";

        public AssetFragment()
            : base(TableName)
        {
        }

        public string Name
        {
            get { return Adapter.GetValue<string>("Name"); }
            set { Adapter.SetValue<string>("Name", value); }
        }

        public Guid Supplier
        {
            get { return Adapter.GetValue<Guid>("Supplier"); }
        }

        public IEnumerable<Guid> AssociatedContracts
        {
            // The relation name differs from the property name: contracts come from the
            // PurchaseContract relation.
            get { return Adapter.GetRelations("PurchaseContract"); }
        }

        public IEnumerable<Guid> AssociatedContractItems
        {
            get { return Adapter.GetRelations("ContractItems"); }
        }
    }
}
