/*
 * Holds values shared across record kinds; both ActivityBaseRecord and KbArticleRecord expose it,
 * read and written through the DbFragment adapter.
 */
using System;
using Valnonex.Persistence.Contracts;

namespace Valnonex.ServiceManager.BizLogic.Entities
{
    public class CommonBaseFragment : DbFragment
    {
        public const string TableName = "SPSCommonClassBase";

        public CommonBaseFragment()
            : base(TableName)
        { }

        /// <summary>
        /// Status is stored under the key State, so the property name and the key differ.
        /// </summary>
        public int Status
        {
            get { return Adapter.GetValue<int>("State"); }
            set { Adapter.SetValue("State", value); }
        }

        /// <summary>
        /// CostCenter, Location and OU are non-nullable Guids and cannot hold null.
        /// </summary>
        public Guid CostCenter
        {
            get { return Adapter.GetValue<Guid>("CostCenter"); }
            set { Adapter.SetValue("CostCenter", value); }
        }

        public Guid Location
        {
            get { return Adapter.GetValue<Guid>("Location"); }
            set { Adapter.SetValue("Location", value); }
        }

        public Guid OU
        {
            get { return Adapter.GetValue<Guid>("OU"); }
            set { Adapter.SetValue("OU", value); }
        }
    }
}
