// Client-side copy of the service repository data contract (the designer calls the service remotely).
using System;
using System.Collections.Generic;

namespace Valnonex.ServiceRepository.Contracts.DataContracts
{
    /// <summary>
    /// The visualization steps of one workflow component, each with its texts per language.
    /// </summary>
    public class WorkflowVisualStepLocalizedResourceSet
    {
        public List<WorkflowVisualStepLocalizedResource> VisualSteps { get; set; } = new List<WorkflowVisualStepLocalizedResource>();
    }

    public class WorkflowVisualStepLocalizedResource
    {
        public Guid Id { get; set; }

        public int Position { get; set; }

        public string Image { get; set; }

        /// <summary>Display text per language id (LCID).</summary>
        public Dictionary<int, string> Names { get; set; } = new Dictionary<int, string>();
    }
}
