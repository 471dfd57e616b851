/*
 * A [Flags] set of widget kinds with one bit each, from 1 to 32; All ORs the six to 63, and None
 * is 0.
 */
using System;

namespace Valnonex.Pandora.Contracts.ControlDescriptors
{
    [Flags]
    public enum SupportedWidgetType
    {
        None = 0,
        List = 1,
        Dialog = 2,
        Wizard = 4,
        ObjectDetails = 8,
        Base = 16,
        LandingPage = 32,
        All = List | Dialog | Wizard| ObjectDetails | Base | LandingPage
    }
}
