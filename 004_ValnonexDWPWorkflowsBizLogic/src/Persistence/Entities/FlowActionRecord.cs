/*
 * Typed wrappers for a workflow step record: the record exposes one main fragment with the step's
 * header values and a multi-fragment holding its property rows. Each property reads and writes the
 * adapter value stored under its own name, and enum values are kept as integers.
 */
using System;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Actions;
using Valnonex.Persistence.Contracts;

namespace Valnonex.DWP.Workflows.Persistence.Entities
{
    /// <summary>A workflow step (type DWPWorkflowActionType) with its properties.</summary>
    public class FlowActionRecord : DbRecord
    {
        public FlowActionFragment FlowActionFragment => Adapter.GetFragment<FlowActionFragment>();

        /// <summary>
        /// One fragment per action property; the record can hold any number of them, unlike the
        /// single main fragment.
        /// </summary>
        public DbMultiFragment<FlowActionPropertyFragment> Properties => Adapter.GetMultiFragment<FlowActionPropertyFragment>();
    }

    public class FlowActionFragment : DbFragment
    {
        /// <summary>
        /// Public so other code can refer to the same class name that the constructor passes to the
        /// base.
        /// </summary>
        public const string ClassName = "DWPWorkflowActionClassBase";

        public FlowActionFragment() : base(ClassName)
        {
        }

        public string TechnicalName
        {
            get => Adapter.GetValue<string>(nameof(TechnicalName));
            set => Adapter.SetValue(nameof(TechnicalName), value);
        }

        public string CaptionTemplate
        {
            get => Adapter.GetValue<string>(nameof(CaptionTemplate));
            set => Adapter.SetValue(nameof(CaptionTemplate), value);
        }

        /// <summary>
        /// Stored as an int; reading casts the number back to the enum without checking that it is
        /// a defined member.
        /// </summary>
        public FlowActionImplementationType ImplementationType
        {
            get => (FlowActionImplementationType)Adapter.GetValue<int>(nameof(ImplementationType));
            set => Adapter.SetValue(nameof(ImplementationType), (int)value);
        }

        /// <summary>
        /// Reads as null when the adapter has no value for the column; the setter hands the
        /// nullable straight to the adapter.
        /// </summary>
        public Guid? WorkflowActivity
        {
            get => Adapter.TryGetValue<Guid>(nameof(WorkflowActivity), out var value) ? value : (Guid?)null;
            set => Adapter.SetValue(nameof(WorkflowActivity), value);
        }
    }

    public class FlowActionPropertyFragment : DbFragment
    {
        public const string ClassName = "DWPWorkflowActionClassProperty";

        public FlowActionPropertyFragment() : base(ClassName)
        {
        }

        public string TechnicalName
        {
            get => Adapter.GetValue<string>(nameof(TechnicalName));
            set => Adapter.SetValue(nameof(TechnicalName), value);
        }

        public string Title
        {
            get => Adapter.GetValue<string>(nameof(Title));
            set => Adapter.SetValue(nameof(Title), value);
        }

        public string RequiredGroup
        {
            get => Adapter.GetValue<string>(nameof(RequiredGroup));
            set => Adapter.SetValue(nameof(RequiredGroup), value);
        }

        /// <summary>
        /// Same int round trip as ImplementationType: the enum is written as its number and cast
        /// back on read.
        /// </summary>
        public ActionParameterDataType DataType
        {
            get => (ActionParameterDataType)Adapter.GetValue<int>(nameof(DataType));
            set => Adapter.SetValue(nameof(DataType), (int)value);
        }

        public string TakeCiFromProperty
        {
            get => Adapter.GetValue<string>(nameof(TakeCiFromProperty));
            set => Adapter.SetValue(nameof(TakeCiFromProperty), value);
        }

        public bool Required
        {
            get => Adapter.GetValue<bool>(nameof(Required));
            set => Adapter.SetValue(nameof(Required), value);
        }

        public bool Hidden
        {
            get => Adapter.GetValue<bool>(nameof(Hidden));
            set => Adapter.SetValue(nameof(Hidden), value);
        }
    }
}
