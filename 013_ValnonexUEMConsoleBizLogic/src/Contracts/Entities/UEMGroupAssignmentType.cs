/*
 * Typed view of a stored assignment group record. UEMGroupAssignmentType exposes its three
 * fragments through the record's Adapter, and each fragment class reads and writes named
 * attributes through its own Adapter.GetValue and SetValue. The strings passed to the base
 * constructors and the accessors are the stored fragment and attribute names. Renaming a C#
 * property therefore keeps the stored name, while editing a string changes which attribute is read
 * or written.
 */
using System;
using Valnonex.Persistence.Contracts;

namespace Valnonex.UEMConsole.Contracts.Entities
{
    /// <summary>
    /// Record of an assignment group object (type UEMGroupAssignmentType) with its three fragments.
    /// </summary>
    public class UEMGroupAssignmentType : DbRecord
    {
        /// <summary>
        /// Each read calls GetFragment again; this class keeps no reference of its own.
        /// </summary>
        public UEMGroupAssignmentClass UEMGroupAssignmentClass => Adapter.GetFragment<UEMGroupAssignmentClass>();

        public UEMGroupDistributionOptions UEMGroupDistributionOptions => Adapter.GetFragment<UEMGroupDistributionOptions>();

        public UEMGroupEmpirumActionOptions UEMGroupEmpirumActionOptions => Adapter.GetFragment<UEMGroupEmpirumActionOptions>();
    }

    /// <summary>
    /// Main fragment: name, state and the distribution server's id.
    /// </summary>
    public class UEMGroupAssignmentClass : DbFragment
    {
        /// <summary>
        /// The base name must match the stored fragment class name, which here is the same as the
        /// C# class name.
        /// </summary>
        public UEMGroupAssignmentClass() : base("UEMGroupAssignmentClass")
        {
        }

        /// <summary>
        /// Read as Guid?, so a record without a server id can give null rather than Guid.Empty.
        /// </summary>
        public Guid? EmpirumId
        {
            get { return Adapter.GetValue<Guid?>("EmpirumId"); }
            set { Adapter.SetValue("EmpirumId", value); }
        }

        public string Name
        {
            get { return Adapter.GetValue<string>("Name"); }
            set { Adapter.SetValue("Name", value); }
        }

        public string Description
        {
            get { return Adapter.GetValue<string>("Description"); }
            set { Adapter.SetValue("Description", value); }
        }

        /// <summary>
        /// Status is read as a plain int, unlike the nullable members, so it has no separate unset
        /// value here.
        /// </summary>
        public int Status
        {
            get { return Adapter.GetValue<int>("Status"); }
            set { Adapter.SetValue("Status", value); }
        }

        public DateTime? LastChanged
        {
            get { return Adapter.GetValue<DateTime?>("LastChanged"); }
            set { Adapter.SetValue("LastChanged", value); }
        }
    }

    /// <summary>
    /// When and what the group distributes.
    /// </summary>
    public class UEMGroupDistributionOptions : DbFragment
    {
        public UEMGroupDistributionOptions() : base("UEMGroupDistributionOptions")
        {
        }

        /// <summary>
        /// Commands is a single int here, while DistributionOption sends an array of
        /// DistributionCommand; this class does no conversion between the two.
        /// </summary>
        public int Commands
        {
            get { return Adapter.GetValue<int>("Commands"); }
            set { Adapter.SetValue("Commands", value); }
        }

        public DateTime? RolloutStart
        {
            get { return Adapter.GetValue<DateTime?>("RolloutStart"); }
            set { Adapter.SetValue("RolloutStart", value); }
        }

        /// <summary>
        /// RolloutStartmode and RolloutEndmode are plain ints stored beside the nullable
        /// RolloutStart and RolloutEnd.
        /// </summary>
        public int RolloutStartmode
        {
            get { return Adapter.GetValue<int>("RolloutStartmode"); }
            set { Adapter.SetValue("RolloutStartmode", value); }
        }

        public DateTime? RolloutEnd
        {
            get { return Adapter.GetValue<DateTime?>("RolloutEnd"); }
            set { Adapter.SetValue("RolloutEnd", value); }
        }

        public int RolloutEndmode
        {
            get { return Adapter.GetValue<int>("RolloutEndmode"); }
            set { Adapter.SetValue("RolloutEndmode", value); }
        }

        /// <summary>
        /// UserCanPostpone is an int, not a bool. RevokeCount and RevokeDate below have the same
        /// nullable types as the matching DistributionOption members.
        /// </summary>
        public int UserCanPostpone
        {
            get { return Adapter.GetValue<int>("UserCanPostpone"); }
            set { Adapter.SetValue("UserCanPostpone", value); }
        }

        public int? RevokeCount
        {
            get { return Adapter.GetValue<int?>("RevokeCount"); }
            set { Adapter.SetValue("RevokeCount", value); }
        }

        public DateTime? RevokeDate
        {
            get { return Adapter.GetValue<DateTime?>("RevokeDate"); }
            set { Adapter.SetValue("RevokeDate", value); }
        }
    }

    /// <summary>
    /// Which parts of a device an activation updates.
    /// </summary>
    public class UEMGroupEmpirumActionOptions : DbFragment
    {
        public UEMGroupEmpirumActionOptions() : base("UEMGroupEmpirumActionOptions")
        {
        }

        /// <summary>
        /// The three switches are plain bools, each read and written under an attribute of the same
        /// name.
        /// </summary>
        public bool OS
        {
            get { return Adapter.GetValue<bool>("OS"); }
            set { Adapter.SetValue("OS", value); }
        }

        public bool Software
        {
            get { return Adapter.GetValue<bool>("Software"); }
            set { Adapter.SetValue("Software", value); }
        }

        public bool PXE
        {
            get { return Adapter.GetValue<bool>("PXE"); }
            set { Adapter.SetValue("PXE", value); }
        }
    }
}
