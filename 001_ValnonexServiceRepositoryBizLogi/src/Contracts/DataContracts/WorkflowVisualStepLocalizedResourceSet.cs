/*
 * Bundles a workflow's visual steps with their localized names and the cultures they cover.
 * Setting SupportedCultures also hands the same array to the step collection, so both hold the
 * same cultures.
 */
using System.Runtime.Serialization;

namespace Valnonex.ServiceRepository.Contracts.DataContracts
{
    /// <summary>
    /// The visual steps of a workflow with their localized names, for the given cultures.
    /// </summary>
    [DataContract]
    public class WorkflowVisualStepLocalizedResourceSet
    {
        private int[] _supportedCultures;

        public WorkflowVisualStepLocalizedResourceSet()
        {
            VisualSteps = new LocalizedResourceCollection<WorkflowVisualStepInfo, WorkflowVisualStepLocalization>();
        }

        public WorkflowVisualStepLocalizedResourceSet(int[] supportedCultures) : this()
        {
            SupportedCultures = supportedCultures;
        }

        [DataMember]
        public int[] SupportedCultures
        {
            get { return _supportedCultures; }
            // VisualSteps can be null here, for example during data contract deserialization,
            // which skips constructors and sets SupportedCultures before VisualSteps. In that case
            // only the field is written.
            set { _supportedCultures = value; if (VisualSteps != null) VisualSteps.SupportedCultures = value; }
        }

        [DataMember]
        public LocalizedResourceCollection<WorkflowVisualStepInfo, WorkflowVisualStepLocalization> VisualSteps { get; set; }
    }
}
