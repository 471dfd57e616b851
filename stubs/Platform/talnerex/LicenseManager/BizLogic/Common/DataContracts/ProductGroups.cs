// Stand-in for the application platform: the legacy licence-management engine: the product groups of software (column SPSSoftwareClassBase.ProductGroup).
using System;

namespace talnerex.LicenseManager.BizLogic.Common.DataContracts
{
    public enum ProductGroups
    {
        Commercial = 0,
        OwnProduct = 1,
    }
}
