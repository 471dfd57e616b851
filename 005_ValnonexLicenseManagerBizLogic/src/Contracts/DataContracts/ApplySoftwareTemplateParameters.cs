/*
 * Carries the inputs for applying a catalogue template: the target software IDs, the template, the
 * chosen action, the per-attribute changes and the flags that shape the run.
 */
using System;
using System.Collections.Generic;

namespace Valnonex.Contracts.LicenseManagement.DataContracts
{
    /// <summary>
    /// How to apply a catalogue template to a software.
    /// </summary>
    public class ApplySoftwareTemplateParameters
    {
        public List<Guid> SoftwareObjIds { get; set; }
        public bool IsOthersSoftwareReleated { get; set; }
        public Guid TemplateId { get; set; }
        public bool IsCustom { get; set; }
        public ApplySoftwareTemplateAction Action { get; set; }
        public AttributeChange[] AttributeChanges { get; set; }
        public bool LisAutoSync { get; set; }
    }
}
