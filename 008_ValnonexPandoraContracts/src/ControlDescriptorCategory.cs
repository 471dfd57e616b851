/*
 * Lists the categories a control descriptor can belong to, numbered from 1; Description attributes
 * give spaced display text to the multi-word members, and the single-word members carry none.
 */
using System.ComponentModel;


namespace Valnonex.Pandora.Contracts
{
    public enum ControlDescriptorCategory
    {
        Layout = 1,
        Literals = 2,
        Controls = 3,
        [Description("Input Controls")]
        InputControls = 4,
        [Description("Image Controls")]
        ImageControls = 5,
        [Description("Picker Controls")]
        PickerControls = 6,
        [Description("Grid Controls")]
        GridControls = 7,
        Charts = 8,
        [Description("Non Visual Controls")]
        NonVisualControls = 9
    }
}
