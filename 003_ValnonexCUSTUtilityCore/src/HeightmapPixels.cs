/*
 * Two pixel structs lay out blue, green and red bytes (and alpha in the 32-bit one) in memory
 * order, and overlay a second view on the same bytes: Index shares the blue byte and the 16-bit
 * Height shares the green and red bytes. Writing either view changes the other, so a pixel can be
 * read as color channels or as an index and height pair. ToString renders either view in a chosen
 * HeightmapPixelFormat with a separator.
 */
namespace Valnonex.CUSTUtility.Core {
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Explicit offsets with Pack = 1 let the fields overlap where they are placed; the color bytes
    /// take offsets 0 to 2.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Pack = 1)]
    public struct HeightmapPixel24 : IHeightmapPixel {

        [FieldOffset(0)]
        private byte _blue;
        [FieldOffset(1)]
        private byte _green;
        [FieldOffset(2)]
        private byte _red;

        [FieldOffset(0)]
        private byte _index;
        /// <summary>
        /// Height spans offsets 1 and 2; on a little-endian machine Green is its low byte and Red
        /// its high byte, so Green 16 and Red 1 read as Height 272.
        /// </summary>
        [FieldOffset(1)]
        public ushort _height;

        public byte Blue { get { return _blue; } set { _blue = value; } }
        public byte Green { get { return _green; } set { _green = value; } }
        public byte Red { get { return _red; } set { _red = value; } }
        /// <summary>
        /// This layout has no alpha byte, so Alpha always reads 255 and writes are dropped.
        /// </summary>
        public byte Alpha { get { return (byte)255; } set { } }
        public byte Index { get { return _index; } set { _index = value; } }
        public ushort Height { get { return _height; } set { _height = value; } }

        public int Size { get { return 3; } }
        /// <summary>
        /// Relative output subtracts this midpoint in int arithmetic, mapping Heights 0 to 65535
        /// onto -32768 to 32767; Height 272 prints as -32496.
        /// </summary>
        public static readonly ushort Mean = 32768;

        /// <summary>
        /// Static and mutable: changing it alters the parameterless and separator-only ToString for
        /// every pixel of this type.
        /// </summary>
        public static HeightmapPixelFormat DefaultFormat = HeightmapPixelFormat.Absolute;

        public override string ToString() {
            return ToString(DefaultFormat, ",");
        }

        public string ToString(string separator) {
            return ToString(DefaultFormat, separator);
        }

        public string ToString(HeightmapPixelFormat format) {
            return ToString(format, ",");
        }

        /// <summary>
        /// Absolute and Relative print Index and then Height; the channel formats print channels in
        /// the order their names spell; any other value yields an empty string.
        /// </summary>
        public string ToString(HeightmapPixelFormat format, string separator) {

            switch(format) {
                case HeightmapPixelFormat.Absolute:
                    return Index.ToString() + separator + Height.ToString();
                case HeightmapPixelFormat.Relative:
                    return Index.ToString() + separator + (Height - Mean).ToString();
                case HeightmapPixelFormat.RGB:
                    return Red.ToString() + separator + Green.ToString() + separator + Blue.ToString();
                case HeightmapPixelFormat.RGBA:
                    return Red.ToString() + separator + Green.ToString() + separator + Blue.ToString()+ separator + Alpha.ToString();
                case HeightmapPixelFormat.ARGB:
                    return Alpha.ToString() + separator + Red.ToString() + separator + Green.ToString() + separator + Blue.ToString();
                case HeightmapPixelFormat.BGR:
                    return Blue.ToString() + separator + Green.ToString() + separator + Red.ToString();
                case HeightmapPixelFormat.BGRA:
                    return Blue.ToString() + separator + Green.ToString() + separator + Red.ToString() + separator + Alpha.ToString();
                default:
                    return "";
            }
        }

        /// <summary>
        /// Index and Height share bytes with the channels, so they are written first and then
        /// overwritten by the channel values, which win.
        /// </summary>
        public HeightmapPixel24(byte blue, byte green, byte red) {
            _index  = blue;
            _height = blue;
            _blue   = blue;
            _green  = green;
            _red    = red;
        }

        /// <summary>
        /// All three bytes first take index, then Height overwrites the green and red bytes.
        /// Example on little-endian: (5, 272) leaves Blue 5, Green 16, Red 1.
        /// </summary>
        public HeightmapPixel24(byte index, ushort height) {
            _blue   = _green = _red = _index = index;
            _height = height;
        }
    }

    /// <summary>
    /// Same overlay as the 24-bit struct, plus an alpha byte at offset 3 that Height does not
    /// reach.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Pack = 1)]
    public struct HeightmapPixel32 : IHeightmapPixel {

        [FieldOffset(0)]
        private byte _blue;
        [FieldOffset(1)]
        private byte _green;
        [FieldOffset(2)]
        private byte _red;
        [FieldOffset(3)]
        private byte _alpha;

        [FieldOffset(0)]
        private byte _index;
        [FieldOffset(1)]
        public ushort _height;

        public byte Blue { get { return _blue; } set { _blue = value; } }
        public byte Green { get { return _green; } set { _green = value; } }
        public byte Red { get { return _red; } set { _red = value; } }
        public byte Alpha { get { return _alpha; } set { _alpha = value; } }
        public byte Index { get { return _index; } set { _index = value; } }
        public ushort Height { get { return _height; } set { _height = value; } }

        public int Size { get { return 4; } }
        public static readonly ushort Mean = 32768;

        public static HeightmapPixelFormat DefaultFormat = HeightmapPixelFormat.Absolute;

        public override string ToString() {
            return ToString(DefaultFormat, ",");
        }

        public string ToString(string separator) {
            return ToString(DefaultFormat, separator);
        }

        public string ToString(HeightmapPixelFormat format) {
            return ToString(format, ",");
        }

        public string ToString(HeightmapPixelFormat format, string separator) {

            switch(format) {
                case HeightmapPixelFormat.Absolute:
                    return Index.ToString() + separator + Height.ToString();
                case HeightmapPixelFormat.Relative:
                    return Index.ToString() + separator + (Height - Mean).ToString();
                case HeightmapPixelFormat.RGB:
                    return Red.ToString() + separator + Green.ToString() + separator + Blue.ToString();
                case HeightmapPixelFormat.RGBA:
                    return Red.ToString() + separator + Green.ToString() + separator + Blue.ToString() + separator + Alpha.ToString();
                case HeightmapPixelFormat.ARGB:
                    return Alpha.ToString() + separator + Red.ToString() + separator + Green.ToString() + separator + Blue.ToString();
                case HeightmapPixelFormat.BGR:
                    return Blue.ToString() + separator + Green.ToString() + separator + Red.ToString();
                case HeightmapPixelFormat.BGRA:
                    return Blue.ToString() + separator + Green.ToString() + separator + Red.ToString() + separator + Alpha.ToString();
                default:
                    return "";
            }
        }

        public HeightmapPixel32(byte blue, byte green, byte red, byte alpha) {
            _index  = blue;
            _height = blue;
            _blue   = blue;
            _green  = green;
            _red    = red;
            _alpha  = alpha;
        }

        /// <summary>
        /// Alpha is set to 0 here, unlike the 24-bit struct, whose Alpha always reads 255; Height
        /// then overwrites the green and red bytes as in that struct.
        /// </summary>
        public HeightmapPixel32(byte index, ushort height) {
            _blue   = _green = _red = index;
            _alpha  = 0;
            _index  = index;
            _height = height;
        }
    }

}
