/*
 * Describes the attribute changes that a catalogue template brings for one software. It also
 * carries the software's identity, company code and display string, its catalogue state, and flags
 * for auto-sync, obsolete template, reported, relevance and whether any changes exist.
 */
using System;
using System.Collections.Generic;

namespace Valnonex.Contracts.LicenseManagement.DataContracts
{
    /// <summary>
    /// Changes of a catalogue template to apply to software.
    /// </summary>
    public class SoftwareTemplateChanges
    {
        public AttributeChange[] AttributeChanges { get; set; }
        public Guid SoftwareObjId { get; set; }
        public bool IsLisAutoSync { get; set; }
        public Guid CompanyCode { get; set; }
        public string SoftwareDisplayString { get; set; }
        public talnerex.LicenseManager.BizLogic.Common.DataContracts.LisState LisState { get; set; }
        public bool IsTemplateObsolete { get; set; }
        public bool Reported { get; set; }
        public Guid TemplateId { get; set; }
        public bool IsRelated2Relevant { get; set; }
        public bool HasChanges { get; set; }
    }
}
