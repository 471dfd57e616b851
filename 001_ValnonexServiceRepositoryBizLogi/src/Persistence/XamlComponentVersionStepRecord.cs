/*
 * Maps one step row of a XAML component version onto a fragment adapter, reading and writing
 * Position, Image, Name and the Version reference by column name.
 */
using System;

namespace Valnonex.ServiceRepository.BizLogic.Persistence
{
    public class XamlComponentVersionStepRecord : FragmentRecord
    {
        public static readonly string PLSLXamlComponentClassStep = "PLSLXamlComponentClassStep";

        public XamlComponentVersionStepRecord(IFragmentAdapter adapter) : base(adapter)
        {
        }

        /// <summary>
        /// Unlike FragmentRecord, this id can be set; the setter writes the ID column, while reads
        /// still come from the adapter's GetId.
        /// </summary>
        public override Guid Id
        {
            get { return base.Id; }
            set { Adapter.SetValue("ID", value); }
        }

        public virtual int Position
        {
            get { return Adapter.GetValue<int>("Position"); }
            set { Adapter.SetValue("Position", value); }
        }

        public virtual string Image
        {
            get { return Adapter.GetValue<string>("Image"); }
            set { Adapter.SetValue("Image", value); }
        }

        public virtual string Name
        {
            get { return Adapter.GetValue<string>("Name"); }
            set { Adapter.SetValue("Name", value); }
        }

        /// <summary>
        /// Kept only on this object; it is never read from or written to the adapter.
        /// </summary>
        public virtual Guid ComponentId { get; set; }

        public virtual Guid VersionId
        {
            get { return Adapter.GetValue<Guid>("Version"); }
            set { Adapter.SetValue("Version", value); }
        }
    }
}
