/*
 * Holds per-software application usage settings from the SPSApplicationUsageClassSettings table.
 * Every flag is a bool column read and written through Adapter by its column name, and
 * RequirementWithSessionToSoftware exposes a relation as read-only Guids. SoftwareEntityBehavior
 * resets these flags when a product moves into or out of the own-product group, and it rejects
 * records where usage and session tracking are both on.
 */
using System.Diagnostics.CodeAnalysis;
using System;
using Valnonex.Persistence.Contracts;
using System.Collections.Generic;

namespace Valnonex.LicenseManager.BizLogic.Entites
{
    [ExcludeFromCodeCoverage]
    public class ApplicationUsageFragment : DbFragment
    {
        public const string TableName = "SPSApplicationUsageClassSettings";

        public ApplicationUsageFragment()
            : base(TableName)
        {
        }

        /// <summary>
        /// When true, validation requires at least one non-deleted executable on the software
        /// record, and it cannot be combined with TrackSessions.
        /// </summary>
        public bool TrackUsages
        {
            get
            {
                return Adapter.GetValue<bool>("TrackUsages");
            }
            set
            {
                Adapter.SetValue<bool>("TrackUsages", value);
            }
        }

        /// <summary>
        /// When true, validation requires at least one entry in RequirementWithSessionToSoftware.
        /// </summary>
        public bool TrackSessions
        {
            get
            {
                return Adapter.GetValue<bool>("TrackSessions");
            }
            set
            {
                Adapter.SetValue<bool>("TrackSessions", value);
            }
        }

        public bool IntranetAccess
        {
            get
            {
                return Adapter.GetValue<bool>("IntranetAccess");
            }
            set
            {
                Adapter.SetValue<bool>("IntranetAccess", value);
            }
        }

        public bool InternetAccess
        {
            get
            {
                return Adapter.GetValue<bool>("InternetAccess");
            }
            set
            {
                Adapter.SetValue<bool>("InternetAccess", value);
            }
        }

        public bool CorporateLiableDeviceAccess
        {
            get
            {
                return Adapter.GetValue<bool>("CorporateLiableDeviceAccess");
            }
            set
            {
                Adapter.SetValue<bool>("CorporateLiableDeviceAccess", value);
            }
        }

        public bool EmployeeLiableDeviceAccess
        {
            get
            {
                return Adapter.GetValue<bool>("EmployeeLiableDeviceAccess");
            }
            set
            {
                Adapter.SetValue<bool>("EmployeeLiableDeviceAccess", value);
            }
        }

        /// <summary>
        /// Read-only: the ids come straight from Adapter.GetRelations, and the relation is emptied
        /// through ClearRelations on the fragment, as ResetRemoteTracking does.
        /// </summary>
        public IEnumerable<Guid> RequirementWithSessionToSoftware
        {
            get { return Adapter.GetRelations("RequirementWithSessionToSoftware"); }
        }
    }
}
