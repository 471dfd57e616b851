/*
 * Exposes the columns of one step row as typed properties, each read and written directly through
 * the fragment adapter passed to the constructor; SvcWorkflowPickupVisualizationStep holds the
 * name of the multi-fragment table these rows belong to.
 */
using Valnonex.ServiceRepository.Contracts.DataContracts;
using Valnonex.ServiceRepository.Contracts.Queryable;

namespace Valnonex.ServiceRepository.BizLogic.Persistence
{
    public class VisualStepRecord : FragmentRecord
    {
        public VisualStepRecord(IFragmentAdapter adapter): base(adapter)
        {
        }

        /// <summary>
        /// GroupKey maps to the StepGroup column and Key to the Value column, so these property
        /// names differ from their columns.
        /// </summary>
        public virtual int GroupKey
        {
            get { return Adapter.GetValue<int>("StepGroup"); }
            set { Adapter.SetValue("StepGroup", value); }
        }

        public virtual int Key
        {
            get { return Adapter.GetValue<int>("Value"); }
            set { Adapter.SetValue("Value", value); }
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

        public virtual string DisplayString
        {
            get { return Adapter.GetValue<string>("DisplayString"); }
            set { Adapter.SetValue("DisplayString", value); }
        }
        public static readonly string SvcWorkflowPickupVisualizationStep = "SVCWorkflowPickupVisualizationStep";
    }
}
