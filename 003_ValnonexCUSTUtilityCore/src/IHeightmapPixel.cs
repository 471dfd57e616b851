namespace Valnonex.CUSTUtility.Core
{
    /// <summary>
    /// Single heightmap pixel element
    /// </summary>
    public interface IHeightmapPixel
    {
        /// <summary>
        /// Blue
        /// </summary>
        byte Blue { get; set; }

        /// <summary>
        /// Green component
        /// </summary>
        byte Green { get; set; }

        /// <summary>
        /// Red component
        /// </summary>
        byte Red { get; set; }

        /// <summary>
        /// Alpha component
        /// </summary>
        byte Alpha { get; set; }

        /// <summary>
        /// Height index
        /// </summary>
        byte Index { get; set; }

        /// <summary>
        /// Height level
        /// </summary>
        ushort Height { get; set; }

        /// <summary>
        /// Size of pixel in bytes
        /// </summary>
        int Size { get; }

        /// <summary>
        /// Current RGB
        /// </summary>
        string ToString(string separator);

        /// <summary>
        /// Current color channel format with separator=" "
        /// </summary>
        string ToString(HeightmapPixelFormat format);

        /// <summary>
        /// Current color channel format
        /// </summary>
        string ToString(HeightmapPixelFormat format, string separator);
    }
}
