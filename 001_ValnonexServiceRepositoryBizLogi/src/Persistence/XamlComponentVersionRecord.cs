/*
 * Wraps one row of the PLSLXamlComponentClassVersion multi-fragment table, mapping version
 * metadata, XAML, diagram and activation data onto columns read and written through the fragment
 * adapter. ComponentId is kept only in memory and is set by the owning component record when it
 * creates or looks up a version.
 */
using System;
using Valnonex.Persistence.Contracts;
using Valnonex.ServiceRepository.Contracts.Components.Monitoring;
using Valnonex.ServiceRepository.Contracts.DataContracts;

namespace Valnonex.ServiceRepository.BizLogic.Persistence
{
    public class XamlComponentVersionRecord : FragmentRecord
    {
        public static readonly string PLSLXamlComponentClassVersion = "PLSLXamlComponentClassVersion";

        public XamlComponentVersionRecord(IFragmentAdapter adapter) : base(adapter) { }
        
        /// <summary>
        /// Not stored in the row, so a version built directly from an adapter has Guid.Empty here
        /// until it is assigned.
        /// </summary>
        public virtual Guid ComponentId { get; set; }

        /// <summary>
        /// Each get builds a new ChangeInfo from two columns, so changing a field of the returned
        /// object does not reach the row; assign a whole ChangeInfo instead.
        /// </summary>
        public virtual ChangeInfo Created {
            get { return new ChangeInfo { UserId = Adapter.GetValue<Guid>("CreatedBy"), Date = Adapter.GetValue<DateTime>("CreatedDate") }; }
            set
            {
                Adapter.SetValue("CreatedBy", value.UserId);
                Adapter.SetValue("CreatedDate", value.Date);
            }
          }
        public virtual ChangeInfo Published
        {
            get { return new ChangeInfo { UserId = Adapter.GetValue<Guid>("PublishedBy"), Date = Adapter.GetValue<DateTime>("PublishedDate") }; }
            set
            {
                Adapter.SetValue("PublishedBy", value.UserId);
                // Published and PublishedDate share the PublishedDate column, so setting either
                // overwrites the other's date.
                Adapter.SetValue("PublishedDate", value.Date);
            }
          }

       
        public virtual int MajorVersion
        {
            get { return Adapter.GetValue<int>("MajorVersion"); }
            set { Adapter.SetValue("MajorVersion", value); }
        }

        public virtual int MinorVersion
        {
            get { return Adapter.GetValue<int>("MinorVersion"); }
            set { Adapter.SetValue("MinorVersion", value); }
        }

        public virtual ComponentVersionState State
        {
            // Kept as an int column and cast to and from ComponentVersionState, so any stored
            // number comes back as that enum type, including numbers with no named member.
            get { return (ComponentVersionState)Adapter.GetValue<int>("State"); }
            set { Adapter.SetValue("State", (int)value); }
        }

        public virtual string Xaml
        {
            get { return Adapter.GetValue<string>("Xaml"); }
            set { Adapter.SetValue("Xaml", value); }
        }

        public virtual string Diagram
        {
            get { return Adapter.GetValue<string>("Diagram"); }
            set { Adapter.SetValue("Diagram", value); }
        }

        public virtual string Comment
        {
            get { return Adapter.GetValue<string>("Comment"); }
            set { Adapter.SetValue("Comment", value); }
        }

        public virtual ProcessActivationState LastActivationStatus
        {
            get => (ProcessActivationState)Adapter.GetValue<int>("LastActivationStatus");
            set => Adapter.SetValue("LastActivationStatus", (int) value);
        }
        public virtual DateTime LastActivation
        {
            get => Adapter.GetValue<DateTime>("LastActivation");
            set => Adapter.SetValue("LastActivation", value);
        }
        public virtual DateTime PublishedDate
        {
            get => Adapter.GetValue<DateTime>("PublishedDate");
            set => Adapter.SetValue("PublishedDate", value);
        }
    }
}
