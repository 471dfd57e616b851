/*
 * Describes one time-tracking entry of an activity. ActivityBaseRecord returns these as a
 * multi-fragment, so one record can carry many entries. Each property reads and writes one
 * string-keyed value through the DbFragment adapter.
 */
using System;
using Valnonex.Persistence.Contracts;

namespace Valnonex.ServiceManager.BizLogic.Entities
{
    public class ActivityTimeTrackingFragment : DbFragment
    {
        public const string TableName = "SPSActivityClassTimeTracking";

        public ActivityTimeTrackingFragment()
            : base(TableName)
        { }

        /// <summary>
        /// Minutes is a float, so fractional minutes are kept rather than rounded to whole numbers.
        /// </summary>
        public float Minutes
        {
            get { return Adapter.GetValue<float>("Minutes"); }
            set { Adapter.SetValue("Minutes", value); }
        }

        /// <summary>
        /// CreatedDate is non-nullable and cannot hold null, while Begin and End are declared
        /// DateTime?.
        /// </summary>
        public DateTime CreatedDate
        {
            get { return Adapter.GetValue<DateTime>("CreatedDate"); }
            set { Adapter.SetValue("CreatedDate", value); }
        }

        public string Description
        {
            get { return Adapter.GetValue<string>("Description"); }
            set { Adapter.SetValue("Description", value); }
        }

        public Guid? User
        {
            get { return Adapter.GetValue<Guid>("User"); }
            set { Adapter.SetValue("User", value); }
        }

        /// <summary>
        /// ActivityType is a raw int with no range check here.
        /// </summary>
        public int ActivityType
        {
            get { return Adapter.GetValue<int>("ActivityType"); }
            set { Adapter.SetValue("ActivityType", value); }
        }

        public DateTime? End
        {
            get { return Adapter.GetValue<DateTime>("End"); }
            set { Adapter.SetValue("End", value); }
        }

        public DateTime? Begin
        {
            get { return Adapter.GetValue<DateTime>("Begin"); }
            set { Adapter.SetValue("Begin", value); }
        }

        public bool ManuallyChanged
        {
            get { return Adapter.GetValue<bool>("ManuallyChanged"); }
            set { Adapter.SetValue("ManuallyChanged", value); }
        }
    }
}
