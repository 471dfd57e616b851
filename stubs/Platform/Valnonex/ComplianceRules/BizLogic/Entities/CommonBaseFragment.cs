// Stand-in for the application platform (compliance rules): the common class of an object (its status).
using System;
using Valnonex.Persistence.Contracts;

namespace Valnonex.ComplianceRules.BizLogic.Entities
{
    public class CommonBaseFragment : DbFragment
    {
        public CommonBaseFragment() : base("SPSCommonClassBase")
        {
        }

        public int Status
        {
            get => Adapter.GetValue<int>(nameof(Status));
            set => Adapter.SetValue(nameof(Status), value);
        }
    }
}
