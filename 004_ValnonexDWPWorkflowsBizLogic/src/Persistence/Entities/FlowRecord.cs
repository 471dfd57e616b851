/*
 * Typed access to a designer workflow row: the record exposes its main fragment, whose header
 * values, status and XAML workflow link go through the adapter by property name.
 */
using System;
using Valnonex.Persistence.Contracts;

namespace Valnonex.DWP.Workflows.Persistence.Entities
{
    /// <summary>A designer workflow object (type DWPWorkflowType).</summary>
    public class FlowRecord : DbRecord
    {
        public FlowFragment FlowFragment => Adapter.GetFragment<FlowFragment>();
    }

    /// <summary>The main class of a designer workflow: header, released document and generated XAML workflow.</summary>
    public class FlowFragment : DbFragment
    {
        /// <summary>
        /// FlowRepository also uses this as the table name in its SQL, so it has to match the
        /// stored class.
        /// </summary>
        public const string ClassName = "DWPWorkflowClassBase";

        /// <summary>ID of the object type DWPWorkflowType.</summary>
        public static readonly Guid TypeId = new Guid("5b1a6d2e-0004-4000-8000-000000000001");

        public FlowFragment() : base(ClassName)
        {
        }

        public string Name
        {
            get => Adapter.GetValue<string>(nameof(Name));
            set => Adapter.SetValue(nameof(Name), value);
        }

        public string Description
        {
            get => Adapter.GetValue<string>(nameof(Description));
            set => Adapter.SetValue(nameof(Description), value);
        }

        /// <summary>
        /// Kept as a plain int; FlowRepository passes the previous value to the behaviour when it
        /// changes the status.
        /// </summary>
        public int Status
        {
            get => Adapter.GetValue<int>(nameof(Status));
            set => Adapter.SetValue(nameof(Status), value);
        }

        public int IntegrationContext
        {
            get => Adapter.GetValue<int>(nameof(IntegrationContext));
            set => Adapter.SetValue(nameof(IntegrationContext), value);
        }

        /// <summary>
        /// Null when the adapter holds no value, for example before a release has written the XAML
        /// component id.
        /// </summary>
        public Guid? XamlWorkflow
        {
            get => Adapter.TryGetValue<Guid>(nameof(XamlWorkflow), out var value) ? value : (Guid?)null;
            set => Adapter.SetValue(nameof(XamlWorkflow), value);
        }
    }
}
