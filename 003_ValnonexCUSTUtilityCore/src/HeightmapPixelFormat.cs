namespace Valnonex.CUSTUtility.Core
{
    /// <summary>
    /// Pixel format (no grayscale)
    /// </summary>
    public enum HeightmapPixelFormat
    {
        /// <summary>
        /// Absolute and Relative carry height values instead of a channel order.
        /// </summary>
        Absolute,
        Relative,
        RGB,
        BGR,
        RGBA,
        ARGB,
        BGRA
    }
}
