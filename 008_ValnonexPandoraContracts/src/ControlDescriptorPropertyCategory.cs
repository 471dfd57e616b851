using System.ComponentModel;

namespace Valnonex.Pandora.Contracts
{
    /// <summary>
    /// The numbers start at 1, so zero is not a valid category. Members from Output onward have no
    /// summary, and the Chart entries use Description for their display text.
    /// </summary>
    public enum ControlDescriptorPropertyCategory
    {
        /// <summary>
        /// Display properties, such as background colour or font size.
        /// </summary>
        Appearance = 1,

        /// <summary>
        /// Whether to show the control on a phone or tablet.
        /// </summary>
        DeviceVisibility = 2,

        /// <summary>
        /// General properties, such as alignment, and value.
        /// </summary>
        Common = 3,

        /// <summary>
        /// For data or metadata specification, such as table or mapping, or scan format.
        /// </summary>
        Model = 4,

        /// <summary>
        /// For providing jump points to an external source, CRUD Operation.
        /// </summary>
        Advanced = 5,

        /// <summary>
        /// For input of object(service) numbering.
        /// </summary>
        Object = 6,

        /// <summary>
        /// For navigation to internal pages.
        /// </summary>
        Navigation = 7,

        /// <summary>
        /// For navigation to external pages.
        /// </summary>
        Action = 8,

        /// <summary>
        /// For specification of integration with external devices, such as phones.
        /// </summary>
        External = 9,

        /// <summary>
        /// For validation logic, such as required or maximum text length.
        /// </summary>
        Validation = 10,
        /// <summary>
        /// These values may be stored, so new members should be added at the end rather than
        /// renumbering the existing ones.
        /// </summary>
        Output = 11,
        Details = 12,
        Positioning = 13,
        Information = 14,
        AssignButton = 15,
        /// <summary>
        /// The four chart groups differ only in their number, shown as "Chart 1" to "Chart 4".
        /// </summary>
        [Description("Chart 1")]
        Chart1 = 16,
        [Description("Chart 2")]
        Chart2 = 17,
        [Description("Chart 3")]
        Chart3 = 18,
        [Description("Chart 4")]
        Chart4 = 19,
        Legend = 20,
        Paging = 21,
        [Description("Confirmation Dialog")]
        ConfirmationDialog = 22
    }
}
