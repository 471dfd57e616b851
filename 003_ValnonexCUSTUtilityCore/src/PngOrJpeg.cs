/*
 * Two image types. The type is marked obsolete as a compile warning, not an error.
 */
using System;

namespace Valnonex.CUSTUtility.Core
{
    /// <summary>
    /// Image type
    /// </summary>
    [Obsolete("Please use WebImageFormat", false)]
    public enum PngOrJpeg
    {
        Png,
        Jpeg
    }
}
