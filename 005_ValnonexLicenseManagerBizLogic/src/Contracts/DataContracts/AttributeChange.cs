/*
 * Holds one attribute difference between a software and its template. It pairs the current value
 * and display text with the template's, and names the relation involved with its status. For
 * multi-fragment attributes it also gives the fragment's ID and class name.
 */
using System;
using System.Collections.Generic;

namespace Valnonex.Contracts.LicenseManagement.DataContracts
{
    /// <summary>
    /// A changed attribute of a software against its catalogue template.
    /// </summary>
    public class AttributeChange
    {
        public string Name { get; set; }
        public Guid RelationId { get; set; }
        public talnerex.LicenseManager.BizLogic.Common.DataContracts.RelationStatus Status { get; set; }
        public object Value { get; set; }
        public object TemplateValue { get; set; }
        public string DisplayString { get; set; }
        public string TemplateDisplayString { get; set; }
        public Guid MultiFragmentId { get; set; }
        public string MultiFragmentClassName { get; set; }
        public Guid SoftwareObjId { get; set; }
    }
}
