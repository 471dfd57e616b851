/*
 * Maps a component's fields onto adapter columns, mostly in the PLSLComponentClassBase table, with
 * State read from SPSCommonClassBase. Every property reads and writes through the Adapter
 * inherited from ObjectRecord. Enums, booleans and change stamps are converted to and from the
 * stored integer, Guid and DateTime columns.
 */
using System;
using Valnonex.Common;
using Valnonex.ServiceRepository.Contracts.DataContracts;

namespace Valnonex.ServiceRepository.BizLogic.Persistence
{
    public class ComponentRecord : ObjectRecord
    {
        public static readonly String PLSLComponentClassBase = "PLSLComponentClassBase";
        public static readonly String PLSLComponentCategoryClassBase = "PLSLComponentCategoryClassBase";

        public ComponentRecord() : this(null)
        {
        }

        /// <summary>
        /// The optional onAdapterConnected value is passed unchanged to ObjectRecord; the
        /// parameterless constructor passes null.
        /// </summary>
        public ComponentRecord(Object onAdapterConnected = null) : base(onAdapterConnected)
        {
        }

        public virtual System.String Name
        {
            get { return Adapter.GetValue<System.String>(PLSLComponentClassBase, "Name"); }
            set { Adapter.SetValue(PLSLComponentClassBase, "Name", value); }
        }

        public virtual System.String Title
        {
            get { return Adapter.GetValue<System.String>(PLSLComponentClassBase, "Title"); }
            set { Adapter.SetValue(PLSLComponentClassBase, "Title", value); }
        }

        public virtual System.String Icon
        {
            get { return Adapter.GetValue<System.String>(PLSLComponentClassBase, "Icon"); }
            set { Adapter.SetValue(PLSLComponentClassBase, "Icon", value); }
        }

        public virtual System.String Description
        {
            get { return Adapter.GetValue<System.String>(PLSLComponentClassBase, "Description"); }
            set { Adapter.SetValue(PLSLComponentClassBase, "Description", value); }
        }

        public virtual bool IsSystem
        {
            // System is stored as an integer and converted to a bool by ConvertHelper.ParseBool
            // when read.
            get { return ConvertHelper.ParseBool(Adapter.GetValue<Int32>(PLSLComponentClassBase, "System")); }
            set { Adapter.SetValue(PLSLComponentClassBase, "System", ConvertHelper.ParseBool(value)); }
        }
		
		public virtual System.Guid CategoryId 
        {
            get { return Adapter.GetValue<System.Guid>(PLSLComponentClassBase, "Category"); }
            set { Adapter.SetValue(PLSLComponentClassBase, "Category", value); }
        }

        public virtual ComponentType Type
        {
            // The integer column is cast straight to ComponentType, so a stored number with no
            // matching enum member still gives a ComponentType value rather than an error.
            get { return (ComponentType)Adapter.GetValue<Int32>(PLSLComponentClassBase, "Type"); }
            set { Adapter.SetValue(PLSLComponentClassBase, "Type", (Int32)value); }
        }

        public virtual ChangeInfo Created
        {
            // Each read builds a new ChangeInfo, so changing its UserId or Date writes nothing
            // back. To change the stamp, assign a whole ChangeInfo to the property.
            get
            {
                return new ChangeInfo
                {
                    UserId = Adapter.GetValue<Guid>(PLSLComponentClassBase, "CreatedBy"),
                    Date = Adapter.GetValue<DateTime>(PLSLComponentClassBase, "CreatedDate"),
                };
            }
            set
            {
                Adapter.SetValue(PLSLComponentClassBase, "CreatedBy", value.UserId);
                Adapter.SetValue(PLSLComponentClassBase, "CreatedDate", value.Date);
            }
        }

        public virtual ChangeInfo Lock
        {
            get
            {
                Guid lockedBy;
                DateTime lockedDate;
                // A lock is reported only when both LockedBy and LockedDate can be read; if either
                // read fails, the getter returns null.
                if (Adapter.TryGetValue(PLSLComponentClassBase, "LockedBy", out lockedBy) &&
                    Adapter.TryGetValue(PLSLComponentClassBase, "LockedDate", out lockedDate))
                {
                    return new ChangeInfo
                    {
                        UserId = lockedBy,
                        Date = lockedDate,
                    };
                }
                return null;
            }
            set
            {
                if (value != null)
                {
                    Adapter.SetValue(PLSLComponentClassBase, "LockedBy", value.UserId);
                    Adapter.SetValue(PLSLComponentClassBase, "LockedDate", value.Date);
                }
                else
                {
                    // Assigning null clears both columns with DBNull.Value, so the lock owner and
                    // lock date are removed together.
                    Adapter.SetValue(PLSLComponentClassBase, "LockedBy", DBNull.Value);
                    Adapter.SetValue(PLSLComponentClassBase, "LockedDate", DBNull.Value);
                }
            }
        }

        public virtual ComponentState State
        {
            // State comes from the SPSCommonClassBase table, not the component table. It is stored
            // as an integer and cast to ComponentState.
            get { return (ComponentState)Adapter.GetValue<int>("SPSCommonClassBase", "State"); }
            set { Adapter.SetValue("SPSCommonClassBase", "State", (int)value); }
        }
    }
}
