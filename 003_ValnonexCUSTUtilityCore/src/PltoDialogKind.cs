/*
 * Dialog kinds whose names end in their numeric value, with descriptions that give the plain
 * display name.
 */
namespace Valnonex.CUSTUtility.Core
{
    using System.ComponentModel;

    /// <summary>
    /// Dialog kind
    /// </summary>
    public enum PltoDialogKind
    {
        [Description("Legacy")]
        Legacy_0 = 0,

        [Description("Preview")]
        Preview_1 = 1,


        [Description("Dialog")]
        Dialog_2 = 2
    }
}
