/*
 * Stateless extension methods in three groups: colour arithmetic and conversion on
 * System.Drawing.Color, numeric and Guid helpers (type tests, byte-size and Roman formatting, bit
 * shifts over byte arrays, byte-order swaps), and string and collection helpers (membership tests,
 * splitting, case conversion, joining). No method keeps state between calls, so they can be called
 * in any order. Several methods build on others here: ParseColor ends in ToColor for single-value
 * formats, ConvertToString and JoinOxford pass their pieces to the string Join overload,
 * JoinOxford uses IsNumber to choose decimal formatting, and the int, long and double byte-size
 * overloads convert to decimal and call the decimal one.
 */
namespace Valnonex.CUSTUtility.Core
{
    #region Using

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Globalization;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Text;
    using System.Text.RegularExpressions;

    #endregion
    public static partial class Extensions
    {
        #region Colors

        /// <summary>
        /// Interpolates each channel, alpha included, linearly from first toward second: degree 0
        /// gives first and 1 gives second. Example: R values 0 and 255 at 0.5 give 127.5, which
        /// Math.Round (round half to even) makes 128. Degree is not clamped, so a value outside
        /// 0..1 can push a channel outside 0..255, and Color.FromArgb then throws
        /// ArgumentException.
        /// </summary>
        public static Color Mix( this Color first, Color second, double degree = 0.5 )
        {
            return Color.FromArgb(
                (int)Math.Round(degree * (second.A - first.A) + first.A),
                (int)Math.Round(degree * (second.R - first.R) + first.R),
                (int)Math.Round(degree * (second.G - first.G) + first.G),
                (int)Math.Round(degree * (second.B - first.B) + first.B)
            );
        }

        /// <summary>
        /// Mirrors each colour channel around 255 and keeps alpha, so inverting twice gives back
        /// the input; for example R 40 becomes 215.
        /// </summary>
        public static Color Invert( this Color color )
        {
            return Color.FromArgb( color.A, 255 - color.R, 255 - color.G, 255 - color.B );
        }

        /// <summary>
        ///     0 → same color, 1 → fully bright (white)
        /// </summary>
        public static Color Pastel( this Color color, double degree = 0.5 )
        {
            // Degree is clamped to 0..1 so the blend toward white stays inside the byte range;
            // each channel then moves that fraction of its distance to 255. Example: R 100 at 0.5
            // gives 100 + 155 × 0.5 = 177.5, rounded to 178.
            degree = Math.Min( degree, 1.0 );
            degree = Math.Max( degree, 0.0 );
            return Color.FromArgb( color.A,
                                   (int)Math.Round( color.R + ( 255 - color.R ) * degree ),
                                   (int)Math.Round( color.G + ( 255 - color.G ) * degree ),
                                   (int)Math.Round( color.B + ( 255 - color.B ) * degree ) );
        }

        /// <summary>
        ///     0 → all black, 1 → same color
        /// </summary>
        public static Color Dim( this Color color, double degree = 0.5 )
        {
            // Clamped to 0..1 as in Pastel; each channel is then scaled toward 0, so R 200 at 0.25
            // becomes 50, while alpha is kept.
            degree = Math.Min( degree, 1.0 );
            degree = Math.Max( degree, 0.0 );

            return Color.FromArgb( color.A,
                                   (int)Math.Round( degree * color.R ),
                                   (int)Math.Round( degree * color.G ),
                                   (int)Math.Round( degree * color.B ) );
        }

        public static Color Shift( this Color color, int shift )
        {
            // Adds the same signed offset to R, G and B and clamps each result to 0..255, so
            // channels saturate instead of wrapping: R 250 shifted by 10 becomes 255 and R 5
            // shifted by -10 becomes 0. Alpha is kept.
            return Color.FromArgb( color.A,
                                   Math.Min( 255, Math.Max( 0, Convert.ToInt32( color.R ) + shift ) ),
                                   Math.Min( 255, Math.Max( 0, Convert.ToInt32( color.G ) + shift ) ),
                                   Math.Min( 255, Math.Max( 0, Convert.ToInt32( color.B ) + shift ) ) );
        }

        public static string ToCxf( this Color color, bool alpha = true )
        {
            // Writes the channels as decimal numbers in blue, green, red order separated by
            // spaces, and appends alpha only when alpha is requested and the colour is not fully
            // opaque. Example: A 255, R 10, G 20, B 30 gives "30 20 10"; with A 128 it gives "30
            // 20 10 128".
            return $"{color.B} {color.G} {color.R}" + ( alpha && color.A < 255 ? " " + color.A : "" );
        }

        /// <summary>
        /// Returns the color as floats, each ranging from 0 to 1.
        /// The order of the components is RGB.
        /// </summary>
        public static float[] ToFloats( this Color color )
        {
            // Alpha is not included, so the array always has three entries; 255 maps to 1f and 0
            // to 0f.
            return new float[] { color.R / 255f, color.G / 255f, color.B / 255f };
        }

        /// <summary>
        /// Casts to Pigment and returns that type's ToCmyk result; no conversion arithmetic happens
        /// in this method.
        /// </summary>
        public static float[] ToCmyk( this Color color ) => ( (Pigment)color ).ToCmyk();

        /// <summary>
        /// Packs the channels as 0xAARRGGBB with alpha in the top byte; ToColor below reverses the
        /// packing, so color.ToUint().ToColor() gives back the same channels.
        /// </summary>
        public static uint ToUint( this Color color ) => ( (uint)color.A << 24 | (uint)color.R << 16 | (uint)color.G << 8 | (uint)color.B );
        public static Color ToColor( this uint color ) {
            // Each shift brings the wanted byte to the bottom and the byte cast drops the higher
            // bits. Example: 0xFF336699 gives A 0xFF, R 0x33, G 0x66, B 0x99.
            byte a = (byte)( color >> 24 );
            byte r = (byte)( color >> 16 );
            byte g = (byte)( color >> 8 );
            byte b = (byte)color;
            return Color.FromArgb( a, r, g, b );
        }

        /// <summary>
        /// Returns a failed result with Color.Transparent for blank input or when the segment count
        /// does not fit the format, otherwise a successful result with the parsed colour. A segment
        /// that cannot be parsed becomes 0 rather than failing the whole parse.
        /// </summary>
        public static GenericResult<Color> ParseColor( this string value, ColorFormat format )
        {
            if ( string.IsNullOrWhiteSpace( value ) )
                return new GenericResult<Color>( false, Color.Transparent, "Cannot parse empty string to Color." );
            // The input is split with the listed separators and the RemoveEmptyEntries option, so
            // "255, 128, 0" and "255/128/0" both give three segments.
            string[] segments = value.Split( StringSplitOptions.RemoveEmptyEntries,
                                             new[] { ' ', ',', ';', '-', '/', '|' } );
            // Sized to match segments so each parsed value sits at the same index as its segment.
            uint[] values = new uint[segments.Length];
            for ( var i = 0; i < segments.Length; i++ )
            {
                // A leading "#" and then a leading "0x" are removed so that hex written as
                // #FF336699 or 0xFF336699 parses; these prefixes are removed for every format, not
                // only Hex.
                if ( segments[i].StartsWith( "#" ) )
                    segments[i] = segments[i].Substring( 1 );
                if ( segments[i].StartsWith( "0x" ) )
                    segments[i] = segments[i].Substring( 2 );
                // Hex parses each segment as hexadecimal and every other format as a decimal
                // integer, both culture-invariant; a failed parse stores 0.
                if ( !uint.TryParse( segments[i], format == ColorFormat.Hex ? NumberStyles.HexNumber : NumberStyles.Integer, CultureInfo.InvariantCulture, out values[i] ) )
                    values[i] = 0;
            }
            switch ( format )
            {
                // Single-value formats read only the first segment and unpack it as 0xAARRGGBB
                // through ToColor, so a hex value without an alpha byte, such as 336699, yields
                // alpha 0.
                case ColorFormat.Int:
                case ColorFormat.Hex:
                    return new GenericResult<Color>( values[0].ToColor() );
                // Grey uses the first segment for R, G and B with full alpha; Color.FromArgb
                // throws if that value exceeds 255.
                case ColorFormat.Grey:
                    return new GenericResult<Color>( Color.FromArgb( (int)values[0], (int)values[0], (int)values[0] ) );
                // Four segments are read as alpha, blue, green, red and three as blue, green, red
                // with full alpha. Example: "128 30 20 10" gives A 128, R 10, G 20, B 30.
                case ColorFormat.BGR:
                case ColorFormat.ABGR:
                    if ( segments.Length == 4 )
                        return new GenericResult<Color>( Color.FromArgb( (int)values[0], (int)values[3], (int)values[2], (int)values[1] ) );
                    if ( segments.Length == 3 )
                        return new GenericResult<Color>( Color.FromArgb( (int)values[2], (int)values[1], (int)values[0] ) );
                    break;
                // Four segments are read as alpha, red, green, blue and three as red, green, blue
                // with full alpha.
                case ColorFormat.RGB:
                case ColorFormat.ARGB:
                    if ( segments.Length == 4 )
                        return new GenericResult<Color>( Color.FromArgb( (int)values[0], (int)values[1], (int)values[2], (int)values[3] ) );
                    if ( segments.Length == 3 )
                        return new GenericResult<Color>( Color.FromArgb( (int)values[0], (int)values[1], (int)values[2] ) );
                    break;
                // Alpha comes last here: "10 20 30 128" gives R 10, G 20, B 30, A 128. Three
                // segments are read as red, green, blue.
                case ColorFormat.RGBA:
                    if ( segments.Length == 4 )
                        return new GenericResult<Color>( Color.FromArgb( (int)values[3], (int)values[0], (int)values[1], (int)values[2] ) );
                    if ( segments.Length == 3 )
                        return new GenericResult<Color>( Color.FromArgb( (int)values[0], (int)values[1], (int)values[2] ) );
                    break;
                // Four segments are read as blue, green, red, alpha, so "30 20 10 128" gives R 10,
                // G 20, B 30, A 128; three are read as blue, green, red.
                case ColorFormat.BGRA:
                    if ( segments.Length == 4 )
                        return new GenericResult<Color>( Color.FromArgb( (int)values[3], (int)values[2], (int)values[1], (int)values[0] ) );
                    if ( segments.Length == 3 )
                        return new GenericResult<Color>( Color.FromArgb( (int)values[2], (int)values[1], (int)values[0] ) );
                    break;
            }

            // Reached when a multi-segment format gets neither three nor four segments, or for a
            // format value not handled above; no message is attached in this case.
            return new GenericResult<Color>( false, Color.Transparent );
        }

        /// <summary>
        /// Approximate a color to a web-safe color, keeping levels to multiples of 17.
        /// </summary>
        public static Color ToWeb17( this Color color ) => Color.FromArgb( (int)( 17d * Math.Round( color.R / 17.0 ) ),
                                                                           (int)( 17d * Math.Round( color.G / 17.0 ) ),
                                                                           (int)( 17d * Math.Round( color.B / 17.0 ) ) );

        /// <summary>
        /// Approximate a color to a web-safe color primitive, keeping levels to multiples of 51.
        /// </summary>
        public static Color ToWeb51( this Color color ) => Color.FromArgb( (int)( 51d * Math.Round( color.R / 51.0 ) ),
                                                                           (int)( 51d * Math.Round( color.G / 51.0 ) ),
                                                                           (int)( 51d * Math.Round( color.B / 51.0 ) ) );

        /// <summary>
        /// Set the alpha to 255, keeping the color.
        /// </summary>
        public static Color Plain( this Color color ) => Color.FromArgb( 255, color );

        /// <summary>
        /// Set the color to grey as defined by its alpha. Ignores the red, green and blue components.
        /// </summary>
        public static Color AlphaGray( this Color color ) => Color.FromArgb( color.A, color.A, color.A );

        /// <summary>
        /// Set the color to grey as defined by its alpha inverted, keeping only the alpha component.
        /// </summary>
        public static Color AlphaGrayInvert( this Color color ) => Color.FromArgb( 255 - color.A, 255 - color.A, 255 - color.A );

        #endregion

        #region Numbers

        /// <summary>
        /// Return true if the value is a number
        /// </summary>
        /// <param name="value"></param>
        /// <param name="includeBool">if true, boolean will be counted as numeric, false always returns false</param>
        /// <returns></returns>
        public static bool IsNumber( this object value, bool includeBool = false )
        {
            // Boxed-type tests, so null, a char, or an empty nullable all return false. The last
            // clause binds as (value is bool && includeBool) because && has higher precedence than
            // ||.
            return value is byte || value is sbyte || value is short || value is ushort ||
                   value is int || value is uint || value is long || value is ulong ||
                   value is float || value is double || value is decimal || value is bool && includeBool;
        }

        /// <summary>
        /// Return true if the type is a numeric
        /// </summary>
        /// <param name="type"></param>
        /// <param name="includeBool">if true, Type for boolean will be counted as numeric, false always returns false</param>
        /// <returns></returns>
        public static bool IsNumeric( this Type type, bool includeBool = false ) =>
            type != null && ( type.In( typeof( sbyte ), typeof( byte ), typeof( short ), typeof( ushort ), typeof( int ), typeof( uint ), typeof( long ), typeof( ulong ), typeof( double ), typeof( float ), typeof( decimal ) )
                              || includeBool && type.In( typeof( bool ) ) );

        /// <summary>
        /// Return true if the type is a numeric integer
        /// </summary>
        /// <param name="type"></param>
        /// <param name="includeBool">if true, Type for boolean will be counted as numeric, false always returns false</param>
        /// <returns></returns>
        public static bool IsNumericInteger( this Type type, bool includeBool = false ) =>
            type != null && ( type.In( typeof( sbyte ), typeof( byte ), typeof( short ), typeof( ushort ), typeof( int ), typeof( uint ), typeof( long ), typeof( ulong ) )
                              || includeBool && type.In( typeof( bool ) ) );

        /// <summary>
        /// Return true if the type is a numeric real number
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static bool IsNumericFloat( this Type type ) =>
            type != null && type.In( typeof( double ), typeof( float ), typeof( decimal ) );

        /// <summary>
        /// The low-bit test also works for negatives through two's complement: -3 &amp; 1 is 1, so
        /// -3 is odd and -4 is even.
        /// </summary>
        public static bool Even( this int value ) => ( value & 1 ) == 0;
        public static bool Odd( this int value ) => ( value & 1 ) != 0;


        /// <summary>
        /// ToInt maps to 1 or 0, while ToSign maps to 1 or -1 for use as a multiplier.
        /// </summary>
        public static int ToInt( this bool value ) => value ? 1 : 0;
        public static int ToSign( this bool value ) => value ? 1 : -1;

        /// <summary>
        /// Zero counts as positive and returns +1, so these never return 0; for double and float,
        /// NaN also returns +1 because its comparison with 0 is false.
        /// </summary>
        public static int Sgn( this int value ) => value < 0 ? -1 : +1;
        public static int Sgn( this double value ) => value < 0 ? -1 : +1;
        public static int Sgn( this float value ) => value < 0 ? -1 : +1;
        public static int Sgn( this decimal value ) => value < 0 ? -1 : +1;

        /// <summary>
        /// A non-blank custom yes or no text wins over kind; blank or null custom text falls back
        /// to the word pair chosen by kind, and any kind not listed gives "True" or "False".
        /// </summary>
        public static string ToString( this bool value, MetaInfo.BoolKind kind, string yes = null, string no = null )
        {
            if ( value )
            {
                if ( !string.IsNullOrWhiteSpace( yes ) )
                    return yes;
                switch ( kind )
                {
                    case MetaInfo.BoolKind.YesNo: return "Yes";
                    case MetaInfo.BoolKind.OnOff: return "On";
                    case MetaInfo.BoolKind.OkFailed: return "OK";
                    default: return "True";
                }
            }

            if ( !string.IsNullOrWhiteSpace( no ) )
                return no;
            switch ( kind )
            {
                case MetaInfo.BoolKind.YesNo: return "No";
                case MetaInfo.BoolKind.OnOff: return "Off";
                case MetaInfo.BoolKind.OkFailed: return "Failed";
                default: return "False";
            }
        }

        /// <summary>
        /// Widens to decimal and formats through the decimal overload below; the long overload does
        /// the same.
        /// </summary>
        public static string ToString( this int value,
                                       ByteFormat byteFormat,
                                       string format = "0.##",
                                       IFormatProvider formatProvider = null,
                                       string space = " " )
            => ToString( Convert.ToDecimal( value ), byteFormat, format, formatProvider, space );
        public static string ToString( this long value,
                                       ByteFormat byteFormat,
                                       string format = "0.##",
                                       IFormatProvider formatProvider = null,
                                       string space = " " )
            => ToString( Convert.ToDecimal( value ), byteFormat, format, formatProvider, space );
        /// <summary>
        /// Convert.ToDecimal throws OverflowException for NaN, infinities and magnitudes beyond the
        /// decimal range, so such doubles cannot be formatted here.
        /// </summary>
        public static string ToString( this double value,
                                       ByteFormat byteFormat,
                                       string format = "0.##",
                                       IFormatProvider formatProvider = null,
                                       string space = " " )
            => ToString( Convert.ToDecimal( value ), byteFormat, format, formatProvider, space );
        public static string ToString( this decimal value,
                                       ByteFormat byteFormat,
                                       string format = "0.##",
                                       IFormatProvider formatProvider = null,
                                       string space = " " )
        {
            var numbers = new[] { "B", "KB", "MB", "GB", "TB", "PB", "EB", "ZB", "YB" };
            var binaries = new[] { "B", "KiB", "MiB", "GiB", "TiB", "PiB", "EiB", "ZiB", "YiB" };
            int n = 0;
            decimal number = value;
            // Divides repeatedly by 1000 for NumericSI or by 1024 for any other format until the
            // value drops below that base, counting the steps to pick the unit. Example: 1536 with
            // BinaryIec gives 1.5 and "1.5 KiB"; with NumericSI, 1.536 formatted by "0.##" gives
            // "1.54 KB". Values below the base, zero and negatives stay in bytes.
            int mod = byteFormat == ByteFormat.NumericSI ? 1000 : 1024;
            while ( ( number >= mod ) && ( n < 9 ) )
            {
                number /= mod;
                n++;
            }

            // The IEC unit names are used only for BinaryIec; any other format takes the decimal
            // names, even when it divided by 1024. The invariant culture applies when no provider
            // is given.
            return number.ToString( format, formatProvider ?? CultureInfo.InvariantCulture ) + space + ( byteFormat == ByteFormat.BinaryIec ? binaries : numbers )[n];
        }

        /// <summary>
        /// Strings are tested before IEnumerable because a string is itself enumerable and would
        /// otherwise be joined character by character. Null and blank strings give null when
        /// emptyToNull is set, else "". A non-string sequence never gives null: each element goes
        /// through Convert.ToString with the culture and the pieces are joined with separator, so
        /// an empty sequence gives "".
        /// </summary>
        public static string ConvertToString( this object p, string separator, CultureInfo cultureInfo, bool emptyToNull = true )
        {
            if ( p == null )
                return emptyToNull ? null : "";
            if ( p is string s )
                return string.IsNullOrWhiteSpace( s ) ? ( emptyToNull ? null : "" ) : s;
            return p is IEnumerable enumerable ?
                enumerable.Cast<object>().Select( o => Convert.ToString( o, cultureInfo ) ).Join( separator ) :
                Convert.ToString( p, cultureInfo );
        }

        /// <summary>
        /// Treats the array as one big-endian bit string, byte 0 holding the highest bits, and
        /// returns a new array of the same length; bits pushed past byte 0 are lost and zeros fill
        /// in from the end. Example: {0x01, 0x80} shifted by 1 gives {0x03, 0x00}.
        /// </summary>
        public static byte[] ShiftLeft( this byte[] value, int bitcount )
        {
            var result = new byte[value.Length];
            // Whole bytes move first by copying from offset bitcount / 8, leaving the tail of
            // result zero. That offset must not exceed the array length, or Array.Copy gets a
            // negative length and throws.
            if ( bitcount >= 8 )
            {
                Array.Copy( value, bitcount / 8, result, 0, result.Length - ( bitcount / 8 ) );
            }
            else
            {
                Array.Copy( value, result, result.Length );
            }
            // The remaining 0..7 bits are shifted in place. The loop runs upward so result[i + 1]
            // is still unshifted when its top bits are carried into result[i]; the byte cast drops
            // the bits shifted out of each byte.
            if ( bitcount % 8 != 0 )
            {
                for ( var i = 0; i < result.Length; i++ )
                {
                    result[i] = (byte)( result[i] << ( bitcount % 8 ) );
                    if ( i < result.Length - 1 )
                    {
                        result[i] = (byte)( result[i] | ( result[i + 1] >> ( 8 - ( bitcount % 8 ) ) ) );
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Mirror of ShiftLeft: bytes move toward the end, zeros enter at byte 0, and bits pushed
        /// past the last byte are lost. Example: {0x01, 0x80} shifted by 1 gives {0x00, 0xC0}.
        /// </summary>
        public static byte[] ShiftRight( this byte[] value, int bitcount )
        {
            var result = new byte[value.Length];
            if ( bitcount >= 8 )
            {
                // Copies into result starting at offset bitcount / 8, leaving the first bytes
                // zero; the same length limit as in ShiftLeft applies.
                Array.Copy( value, 0, result, bitcount / 8, result.Length - ( bitcount / 8 ) );
            }
            else
            {
                Array.Copy( value, result, result.Length );
            }
            if ( bitcount % 8 != 0 )
            {
                // Runs downward so result[i - 1] is still unshifted when its low bits are carried
                // into the top of result[i].
                for ( int i = result.Length - 1; i >= 0; i-- )
                {
                    result[i] = (byte)( result[i] >> ( bitcount % 8 ) );
                    if ( i > 0 )
                    {
                        result[i] = (byte)( result[i] | ( result[i - 1] << ( 8 - ( bitcount % 8 ) ) ) );
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// These overloads format with the invariant culture, so the decimal separator is "."
        /// whatever the thread culture.
        /// </summary>
        public static string ToStringInvariant( this int value ) => value.ToString( CultureInfo.InvariantCulture );
        public static string ToStringInvariant( this long value ) => value.ToString( CultureInfo.InvariantCulture );
        public static string ToStringInvariant( this double value ) => value.ToString( CultureInfo.InvariantCulture );
        public static string ToStringInvariant( this float value ) => value.ToString( CultureInfo.InvariantCulture );
        public static string ToStringInvariant( this decimal value ) => value.ToString( CultureInfo.InvariantCulture );
        public static string ToStringInvariant( this byte value ) => value.ToString( CultureInfo.InvariantCulture );
        /// <summary>
        /// Booleans are written as "1" and "0" here, unlike ToTrueFalse below, which writes
        /// lowercase words, and bool.ToString, which writes "True" and "False".
        /// </summary>
        public static string ToStringInvariant( this bool value ) => value ? "1" : "0";
        /// <summary>
        /// The caller supplies the format; the invariant culture fixes month names and separators.
        /// </summary>
        public static string ToStringInvariant( this DateTime value, string format ) => value.ToString( format, CultureInfo.InvariantCulture );

        public static string ToTrueFalse( this bool value ) => value ? "true" : "false";

        public static int Sqr( this int v ) => v * v;
        public static double Sqr( this double v ) => v * v;
        public static decimal Sqr( this decimal v ) => v * v;

        /// <summary>
        /// Rounds the square root to the nearest integer rather than truncating: 10 gives 3 and 12
        /// gives 3 (3.46), while 13 gives 4 (3.61).
        /// </summary>
        public static int SqrtInt( this int v ) => (int)Math.Round( Math.Sqrt( v ) );
        public static double Sqrt( this double v ) => Math.Sqrt( v );

        /// <summary>
        ///     This generates pythagorean triplets with the first item as the argument.
        /// </summary>
        public static Triplet<int> Pythagorean( this int a )
        {
            // Odd a uses b = (a² − 1) / 2 and c = b + 1; a = 3 gives (3, 4, 5) and a = 5 gives (5,
            // 12, 13). The division is exact because a² − 1 is even for odd a.
            if ( a.Odd() )
            {
                int b = ( a.Sqr() - 1 ) / 2;
                return new Triplet<int>( a, b, ( b + 1 ) );
            }

            // Even a uses m = (a / 2)² − 1 and c = m + 2; a = 8 gives (8, 15, 17). For a = 2 this
            // gives (2, 0, 2) and for a = 1 it gives (1, 0, 1), so a non-degenerate triplet needs
            // a of at least 3.
            int m = ( a / 2 ).Sqr() - 1;
            return new Triplet<int>( a, m, ( m + 2 ) );
        }

        #region Roman Numerals

        /// <summary>
        /// Maps a number into its roman numeral encoding
        /// </summary>
        /// <param name="value"></param>
        /// <param name="shorter">if true, map 4 to IV, else to IIII</param>
        /// <returns></returns>
        public static string ToRoman( this int value, bool shorter = true )
        {
            var ans = new StringBuilder();
            // Greedy conversion: for each table entry in turn, its symbol is appended as often as
            // its value still fits and that value is subtracted each time. This needs the entries
            // in descending order of value; with positive entries, zero and negative input give an
            // empty string.
            foreach ( Pair<int, string> pair in shorter ? RomanNumbersShort : RomanNumbersLong )
                while ( value >= pair.First )
                {
                    ans.Append( pair.Second );
                    value -= pair.First;
                }

            return ans.ToString();
        }

        #endregion

        public static string OrdinalSuffix( this int value )
        {
            // Checked first because 11, 12 and 13 (and 111, 212 and so on) take "th" though their
            // last digit is 1, 2 or 3; 21 gives "st" and 102 gives "nd". Negative values always
            // get "th", since C# remainders keep the sign and never equal 1, 2 or 3.
            if ( ( value % 100 ).In( 11, 12, 13 ) )
                return "th";
            switch ( value % 10 )
            {
                case 1: return "st";
                case 2: return "nd";
                case 3: return "rd";
                default: return "th";
            }
        }


        /// <summary>
        /// Only exactly 1 takes the singular; 0 and negatives take the plural.
        /// </summary>
        public static string SinPlu( this int value, string singular, string plural ) => value == 1 ? singular : plural;

        #endregion

        #region Guids

        /// <summary>
        /// False for null and for Guid.Empty, true otherwise.
        /// </summary>
        public static bool NotNullOrEmpty( this Guid? id ) => id != null && !id.Equals( Guid.Empty );

        /// <summary>
        /// Converts to string using the guid with the given formatting (or D) if not empty or null if Guid.Empty
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="format"></param>
        /// <returns></returns>
        public static string ToStringOrNull( this Guid guid, string format = "D" ) =>
            guid == Guid.Empty ? (string)null : guid.ToString( format, CultureInfo.InvariantCulture );

        /// <summary>
        /// Reverses the byte order of the first three Guid fields as laid out by ToByteArray: bytes
        /// 0–3, 4–5 and, unless dsm is set, 6–7; the last eight bytes are untouched. The swap
        /// undoes itself when applied twice, so one method serves both directions. Example: a Guid
        /// whose text starts 00112233-4455-6677 becomes 33221100-5544-7766.
        /// </summary>
        [CLSCompliant( true )]
        private static Guid ChangeEndian( this Guid guid, bool dsm = false )
        {
            byte[] bytes = guid.ToByteArray();

            Array.Reverse( bytes, 0, 4 );
            Array.Reverse( bytes, 4, 2 );
            if ( !dsm )
                Array.Reverse( bytes, 6, 2 );

            return new Guid( bytes );
        }

        /// <summary>
        /// ToLittleEndian and ToBigEndian call the same swap without dsm; ToDsm keeps bytes 6–7 in
        /// place.
        /// </summary>
        [CLSCompliant( true )]
        public static Guid ToLittleEndian( this Guid javaGuid ) => ChangeEndian( javaGuid );
        [CLSCompliant( true )]
        public static Guid ToBigEndian( this Guid netGuid ) => ChangeEndian( netGuid );
        [CLSCompliant( true )]
        public static Guid ToDsm( this Guid netGuid ) => ChangeEndian( netGuid, true );


        /// <summary>
        /// Maps Guid.Empty to null and any other value to itself.
        /// </summary>
        public static Guid? EmptyToNull( this Guid id ) => id != Guid.Empty ? (Guid?)id : null;

        /// <summary>
        /// Returns the first entry that has a value other than Guid.Empty, or null when none does;
        /// enumeration stops at the first match.
        /// </summary>
        public static Guid? Coalesce( IEnumerable<Guid?> values ) => values.FirstOrDefault( a => a.HasValue && a.Value != Guid.Empty );
        public static Guid? Coalesce( params Guid?[] values ) => values.FirstOrDefault( a => a.HasValue && a.Value != Guid.Empty );

        #endregion

        #region Strings

        /// <summary>
        /// string.Equals accepts nulls, so a null value matches a null entry and null entries do
        /// not throw; the comparison mode decides case and culture handling.
        /// </summary>
        public static bool In( this string value, StringComparison comparison, params string[] possibleValues ) =>
            possibleValues.Any( v => string.Equals( v, value, comparison ) );

        public static bool In( this string value, StringComparison comparison, IEnumerable<string> possibleValues ) =>
            possibleValues.Any( v => string.Equals( v, value, comparison ) );

        /// <summary>
        /// Fixed to OrdinalIgnoreCase, so "ABC" matches "abc" by code units without culture rules.
        /// </summary>
        public static bool InOic( this string value, params string[] possibleValues ) =>
            possibleValues.Any( v => string.Equals( v, value, StringComparison.OrdinalIgnoreCase ) );

        public static bool InOic( this string value, IEnumerable<string> possibleValues ) =>
            possibleValues.Any( v => string.Equals( v, value, StringComparison.OrdinalIgnoreCase ) );

        /// <summary>
        /// An empty sequence is found at index 0, so it counts as contained.
        /// </summary>
        public static bool ContainsString( this string source, string sequence, StringComparison comparison ) =>
            source.IndexOf( sequence, comparison ) >= 0;

        public static bool ContainsAny( this string source, params char[] characters ) =>
            source.Any( a => a.In( characters ) );

        /// <summary>
        /// This overload uses string.StartsWith(string), which compares with the current culture;
        /// the overload below takes an explicit comparison for ordinal checks.
        /// </summary>
        public static bool StartsWithAny( this string source, params string[] values ) =>
            values.Any( source.StartsWith );

        public static bool StartsWithAny( this string source, StringComparison comparison, params string[] values ) =>
            values.Any( a => source.StartsWith( a, comparison ) );

        /// <summary>
        /// The whole text is trimmed first, so leading and trailing blank lines and the outer
        /// whitespace of the first and last line are dropped. "\r\n" comes first in the pattern so
        /// a CRLF counts as one break, not two. Null or empty text gives an empty array, but
        /// whitespace-only text trims to "" and gives one empty line.
        /// </summary>
        public static string[] ToLines( this string text ) =>
            string.IsNullOrEmpty( text ) ?
                Array.Empty<string>() :
                Regex.Split( text.Trim(), "\r\n|\r|\n" );

        /// <summary>
        /// Trailing whitespace, final line breaks included, is removed before every CR, LF or CRLF
        /// is replaced, so the result never ends with a break.
        /// </summary>
        public static string AdjustLineBreaks( this string text, string replacement = "\r\n" ) =>
            Regex.Replace( text.TrimEnd(), "\r\n|\r|\n", replacement );


        /// <summary>
        /// Empty and whitespace-only strings are still added; only null is skipped.
        /// </summary>
        public static void AddIfNotNull( this List<string> list, string value )
        {
            if ( value != null )
                list.Add( value );
        }
        /// <summary>
        /// Skips null, empty and whitespace-only values.
        /// </summary>
        public static void AddIfNotNullOrEmpty( this List<string> list, string value )
        {
            if ( !string.IsNullOrWhiteSpace( value ) )
                list.Add( value );
        }

        public static void Add( this List<string> list, params string[] values ) => list.AddRange( values );

        /// <summary>
        /// Only StringSplitOptions.None keeps every value; any other option drops null and
        /// whitespace-only values. Kept values are added untrimmed.
        /// </summary>
        public static void Add( this List<string> list, StringSplitOptions options, params string[] values ) =>
            list.AddRange( from i in values where options == StringSplitOptions.None || !string.IsNullOrWhiteSpace( i ) select i );

        public static void Add( this List<string> list, StringSplitOptions options, IEnumerable<string> values ) =>
            list.AddRange( from i in values where options == StringSplitOptions.None || !string.IsNullOrWhiteSpace( i ) select i );


        /// <summary>
        /// Copies into a new list before reversing, so the source sequence is left unchanged.
        /// </summary>
        public static List<T> Reversed<T>( this IEnumerable<T> list )
        {
            var result = new List<T>( list );
            result.Reverse();
            return result;
        }
        /// <summary>
        /// Enumerable.Union yields distinct items under comparer, so duplicates already inside
        /// source are removed too; source items come first, then new values.
        /// </summary>
        public static List<T> Union<T>( this IEnumerable<T> source, IEqualityComparer<T> comparer, params T[] values ) => source.Union( values, comparer ).ToList();

        public static void AddRange<T>( this HashSet<T> list, IEnumerable<T> values )
        {
            // A null set or null values makes this a no-op; values already in the set are ignored
            // by HashSet.Add.
            if ( list == null || values == null )
                return;
            foreach ( T v in values )
                list.Add( v );
        }

        public static void AddRange<T>( this HashSet<T> list, params T[] values )
        {
            foreach ( T v in values )
                list.Add( v );
        }

        /// <summary>
        /// StringSplitOptions.None keeps empty pieces, so "a,,b" split on "," gives three items.
        /// </summary>
        public static string[] Split( this string value, string separator ) =>
            value.Split( new[] { separator }, StringSplitOptions.None );

        public static string[] Split( this string value, string separator, StringSplitOptions options ) =>
            value.Split( new[] { separator }, options );

        /// <summary>
        /// The pattern is a regular expression that may match anywhere in the value, since it is
        /// not anchored; a new Regex is built on each call and matching ignores case by default.
        /// </summary>
        public static bool Like( this string value, string pattern, RegexOptions options = RegexOptions.IgnoreCase ) =>
            new Regex( pattern, options ).IsMatch( value );

        /// <summary>
        /// Pieces are trimmed and parsed with int.TryParse, which uses the current culture; pieces
        /// that fail, empty ones included, are skipped without error, while order and duplicates
        /// are kept. With no separators given, string.Split splits on whitespace.
        /// </summary>
        public static int[] SplitIntList( this string value, params char[] separators )
        {
            var split = value.Split( separators );
            var result = new List<int>();
            foreach ( var s in split )
                if ( int.TryParse( s.Trim(), out var v ) )
                    result.Add( v );
            return result.ToArray();
        }

        /// <summary>
        /// Same parsing as SplitIntList, but duplicates collapse into the set and order is not
        /// kept.
        /// </summary>
        public static HashSet<int> SplitIntSet( this string value, params char[] separators )
        {
            var split = value.Split( separators );
            var result = new HashSet<int>();
            foreach ( var s in split )
                if ( int.TryParse( s.Trim(), out var v ) )
                    result.Add( v );
            return result;
        }

        public static double[] SplitDoubleList( this string value, IFormatProvider provider, params char[] separators )
        {
            var split = value.Split( separators );
            var result = new List<double>();
            foreach ( var s in split )
                if ( double.TryParse( s.Trim(), NumberStyles.Any, provider, out var v ) )
                    result.Add( v );
            return result.ToArray();
        }

        public static double[] SplitDoubleList( this string value, params char[] separators )
        {
            // Defaults the provider to the invariant culture, so "." is always the decimal point.
            return value.SplitDoubleList( CultureInfo.InvariantCulture, separators );
        }


        /// <summary>
        /// Returns the first non-null or non-empty string from a list.
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        public static string Coalesce( this IEnumerable<string> items ) => items.FirstOrDefault( c => !string.IsNullOrEmpty( c ) );

        /// <summary>
        ///     Converts a string to an identifier using the first letter of each word but the first as capital, the rest is lowercased,
        ///     special characters are removed and words are joined without any spaces.
        /// </summary>
        public static string ToCamel( this string text )
        {
            // c1 holds the previous raw character and starts as a letter, so the first kept
            // character is lowercased; after that each letter or digit is lowercased when the
            // previous character was a letter and uppercased otherwise. Example: "hello world-2x"
            // gives "helloWorld2X", since the x follows a digit. Text starting with a non-letter,
            // such as " hi", still gets a capital first letter.
            char c1 = 'A';
            var letters = new StringBuilder();

            foreach ( char c2 in text )
            {
                if ( char.IsLetterOrDigit( c2 ) )
                {
                    letters.Append( char.IsLetter( c1 ) ? char.ToLowerInvariant( c2 ) : char.ToUpperInvariant( c2 ) );
                }

                // Updated for every character, skipped ones included, so spaces and punctuation
                // mark the start of a word.
                c1 = c2;
            }

            return letters.ToString();
        }

        /// <summary>
        ///     Converts a string to an identifier using the first letter of each word as capital, the rest is lowercased,
        ///     special characters are removed and words are joined without any spaces.
        /// </summary>
        public static string ToPascal( this string text )
        {
            // Starting c1 as a space makes the first kept character uppercase; otherwise this
            // matches ToCamel. Example: "hello world" gives "HelloWorld" and "MAIN menu" gives
            // "MainMenu".
            char c1 = ' ';
            var letters = new StringBuilder();

            foreach ( char c2 in text )
            {
                if ( char.IsLetterOrDigit( c2 ) )
                {
                    letters.Append( char.IsLetter( c1 ) ? char.ToLowerInvariant( c2 ) : char.ToUpperInvariant( c2 ) );
                }

                c1 = c2;
            }

            return letters.ToString();
        }


        /// <summary>
        ///     Corrects a human-readable title to have all words with the first letter uppercased and the rest untouched
        ///     It just puts the letter to upper case, contrary to most extension methods that would lowercase or orderize the letters.
        ///     'pr aese_nt+erA' => 'Pr Aese_nt+erA'
        /// </summary>
        public static string ToStartCaps( this string text )
        {
            char c1 = ' ';
            var letters = new StringBuilder();

            foreach ( char c2 in text )
            {
                // Only a plain space before a character triggers capitalisation, besides the first
                // character; after a tab, line break or punctuation the character is left as it
                // is.
                letters.Append( c1 == ' ' ? char.ToUpperInvariant( c2 ) : c2 );
                c1 = c2;
            }

            return letters.ToString();
        }

        /// <summary>
        /// Lower-cases just the first letter.
        /// </summary>
        public static string ToFirstLower( this string text )
        {
            // Null and whitespace-only text come back unchanged, which also avoids indexing into
            // an empty string; char.ToLower uses the current culture.
            if ( string.IsNullOrWhiteSpace( text ) )
                return text;
            return char.ToLower( text[0] ) + text.Substring( 1 );
        }

        /// <summary>
        /// Inserts a space before every uppercase character, the first one included, so
        /// "HelloWorld" gives " Hello World" and "ABC" gives " A B C"; the result is not trimmed.
        /// </summary>
        public static string SpacesByCapitals( this string text )
        {
            var letters = new StringBuilder();

            foreach ( char c2 in text )
            {
                if ( char.IsUpper( c2 ) )
                    letters.Append( ' ' );
                letters.Append( c2 );
            }

            return letters.ToString();
        }


        public static string JoinOxford<T>( this IEnumerable<T> list, string and = "and", string format = null, IFormatProvider provider = null )
        {
            if ( list != null )
            {
                // Numbers, as judged by IsNumber, are formatted as decimal with format; everything
                // else goes through Convert.ToString, both with the invariant culture when no
                // provider is given. Booleans count as non-numeric here and come out as "True" or
                // "False".
                var strings = list.Select( a =>
                {
                    if ( !a.IsNumber() )
                        return Convert.ToString( a, provider ?? CultureInfo.InvariantCulture );
                    decimal d = Convert.ToDecimal( a );
                    return d.ToString( format, provider ?? CultureInfo.InvariantCulture );
                } ).ToList();
                // One item is returned alone and two are joined as "a and b"; an empty list gives
                // "". From three items on, the word is prefixed to the last item and all are
                // comma-joined: "a, b, and c".
                if ( strings.Count < 3 )
                    return strings.Join( " " + and + " " );
                string last = and + " " + strings[strings.Count - 1];
                strings[strings.Count - 1] = last;
                return strings.Join( ", " );
            }

            // A null list gives an empty string rather than throwing.
            return "";
        }


        /// <summary>
        ///     Joins a list of non null strings with a separator.
        /// </summary>
        /// <param name="list"></param>
        /// <param name="separator"></param>
        /// <param name="options"></param>
        /// <returns></returns>
        public static string Join( this IEnumerable<string> list, string separator, StringSplitOptions options = StringSplitOptions.None ) =>
            options == StringSplitOptions.None ?
            string.Join( separator, list ) :
            string.Join( separator, list.Where( a => !string.IsNullOrWhiteSpace( a ) ) );

        /// <summary>
        /// Each of these overloads formats with the invariant culture unless a provider is given; a
        /// null format gives the type's default format.
        /// </summary>
        public static string Join( this IEnumerable<byte> list, string separator, string format = null, IFormatProvider provider = null ) =>
            string.Join( separator, list.Select( a => a.ToString( format, provider ?? CultureInfo.InvariantCulture ) ) );

        public static string Join( this IEnumerable<int> list, string separator, string format = null, IFormatProvider provider = null ) =>
            string.Join( separator, list.Select( a => a.ToString( format, provider ?? CultureInfo.InvariantCulture ) ) );

        public static string Join( this IEnumerable<long> list, string separator, string format = null, IFormatProvider provider = null ) =>
            string.Join( separator, list.Select( a => a.ToString( format, provider ?? CultureInfo.InvariantCulture ) ) );

        public static string Join( this IEnumerable<double> list, string separator, string format = null, IFormatProvider provider = null ) =>
            string.Join( separator, list.Select( a => a.ToString( format, provider ?? CultureInfo.InvariantCulture ) ) );

        public static string Join( this IEnumerable<decimal> list, string separator, string format = null, IFormatProvider provider = null ) =>
            string.Join( separator, list.Select( a => a.ToString( format, provider ?? CultureInfo.InvariantCulture ) ) );

        public static string Join( this IEnumerable<DateTime> list, string separator, string format = null, IFormatProvider provider = null ) =>
            string.Join( separator, list.Select( a => a.ToString( format, provider ?? CultureInfo.InvariantCulture ) ) );

        public static string Join( this IEnumerable<Guid> list, string separator, string format = null, IFormatProvider provider = null ) =>
            string.Join( separator, list.Select( a => a.ToString( format, provider ?? CultureInfo.InvariantCulture ) ) );


        /// <summary>
        /// Each value is wrapped in the quote character as it stands, so a null value yields two
        /// quote characters.
        /// </summary>
        public static string JoinQuoted( this IEnumerable<string> list, string separator, char quote, string format = null, IFormatProvider provider = null ) =>
            string.Join( separator, list.Select( a => quote + a + quote ) );

        /// <summary>
        /// Guids are formatted with the given format, or the "D" style when format is null, before
        /// quoting.
        /// </summary>
        public static string JoinQuoted( this IEnumerable<Guid> list, string separator, char quote, string format = null, IFormatProvider provider = null ) =>
            string.Join( separator, list.Select( a => quote + a.ToString( format, provider ?? CultureInfo.InvariantCulture ) + quote ) );

        public static string JoinQuoted( this IEnumerable<int> list, string separator, char quote, string format = null, IFormatProvider provider = null ) =>
            string.Join( separator, list.Select( a => quote + a.ToString( format, provider ?? CultureInfo.InvariantCulture ) + quote ) );

        public static string JoinQuoted( this IEnumerable<double> list, string separator, char quote, string format = null, IFormatProvider provider = null ) =>
            string.Join( separator, list.Select( a => quote + a.ToString( format, provider ?? CultureInfo.InvariantCulture ) + quote ) );

        #endregion
    }
}
