/*
 * Exposes an announcement's subject, message, creation date and visibility settings as typed
 * properties over string keys in the DbFragment adapter. AnnouncementRecord exposes this fragment.
 */
using System;
using Valnonex.Persistence.Contracts;

namespace Valnonex.ServiceManager.BizLogic.Entities
{
    public class AnnouncementBaseFragment : DbFragment
    {
        public const string TableName = "SVMAnnouncementClassBase";

        public AnnouncementBaseFragment()
            : base(TableName)
        { }

        /// <summary>
        /// Message maps to the MessageHTML key, a suffix the property name omits.
        /// </summary>
        public string Message
        {
            get { return Adapter.GetValue<string>("MessageHTML"); }
            set { Adapter.SetValue("MessageHTML", value); }
        }

        public string Subject
        {
            get { return Adapter.GetValue<string>("Subject"); }
            set { Adapter.SetValue("Subject", value); }
        }

        public DateTime CreatedDate
        {
            get { return Adapter.GetValue<DateTime>("CreatedDate"); }
            set { Adapter.SetValue("CreatedDate", value); }
        }

        /// <summary>
        /// Visible is an int, not a bool; no range is set, so values other than 0 and 1 pass
        /// through.
        /// </summary>
        public int Visible
        {
            get { return Adapter.GetValue<int>("Visible"); }
            set { Adapter.SetValue("Visible", value); }
        }

        /// <summary>
        /// VisibleFrom and VisibleUntil are non-nullable, so an open-ended window cannot be stored
        /// as null, and nothing here checks that From precedes Until.
        /// </summary>
        public DateTime VisibleFrom
        {
            get { return Adapter.GetValue<DateTime>("VisibleFrom"); }
            set { Adapter.SetValue("VisibleFrom", value); }
        }

        public DateTime VisibleUntil
        {
            get { return Adapter.GetValue<DateTime>("VisibleUntil"); }
            set { Adapter.SetValue("VisibleUntil", value); }
        }

        /// <summary>
        /// Restricted is likewise an int with no range check.
        /// </summary>
        public int Restricted
        {
            get { return Adapter.GetValue<int>("Restricted"); }
            set { Adapter.SetValue("Restricted", value); }
        }
    }
}
