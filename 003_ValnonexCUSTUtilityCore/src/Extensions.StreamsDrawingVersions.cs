/*
 * Extension methods for dates, streams, GDI+ images and drawing, enums, versions, mail messages,
 * name-value collections and JSON or XML text. Most are single-step wrappers, but the image
 * helpers chain: GetImgSrc writes JPEG through SaveJpeg, SaveJpeg gets its codec from GetEncoder,
 * and FromImgSrc reads back the data URI shape that GetImgSrc builds. The byte-array image helpers
 * and FromImgSrc hand back images whose MemoryStream stays open, so the image must not outlive its
 * data. SerializeJson, SerializeJsonBinary and DeserializeJson all use the simple dictionary
 * format, so their output and input match. The Version helpers compare component by component,
 * where an unset Build or Revision counts as -1.
 */
namespace Valnonex.CUSTUtility.Core
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Diagnostics.Contracts;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Drawing.Drawing2D;
    using System.Globalization;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.Management;
    using System.Reflection;
    using System.Resources;
    using System.Runtime.CompilerServices;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Json;
    using System.Security.Principal;
    using System.Security.Permissions;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Xml;
    using Newtonsoft.Json;
    using System.Json;
    using System.Xml.Linq;
    using System.Net.Mail;
    using talnerex.ServiceManager.BizLogic;
    using Microsoft.Data.SqlClient;
    using Valnonex.Hosting.Contracts;

    public static partial class Extensions
    {
        /// <summary>
        /// A null component is skipped, but second defaults to 0, so a call that leaves it out
        /// needs the time's second to be zero. For 14:30:15, Equals(hour: 14, minute: 30) is false
        /// because 0 != 15, and it is true only when second: null or second: 15 is passed.
        /// </summary>
        public static bool Equals(this DateTime time, int? year = null, int? month = null, int? day = null, int? hour = null, int? minute = null, int? second = 0) {
            return (!(year.HasValue) || year.Value == time.Year)
                && (!(month.HasValue) || month.Value == time.Month)
                && (!(day.HasValue) || day.Value == time.Day)
                && (!(hour.HasValue) || hour.Value == time.Hour)
                && (!(minute.HasValue) || minute.Value == time.Minute)
                && (!(second.HasValue) || second.Value == time.Second);
        }

        /// <summary>Formats any date to a string, possibly displaying information like timezones.</summary>
        public static string AsString(this DateTime time, string format = "yyyy-MM-dd HH:mm:ss", IFormatProvider formatProvider = null) {
            // A null provider falls back to the invariant culture, so the ':' time separator and
            // digits stay the same whatever the thread culture is. The default pattern is 24-hour
            // with seconds.
            return time.ToString(format, formatProvider ?? System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <see cref="http://stackoverflow.com/questions/230128/how-do-i-copy-the-contents-of-one-stream-to-another"/>
        public static void CopyToStream(this Stream input, Stream output) {
            // The buffer is reused, and each pass writes only the count just read, so a short
            // final read never writes stale bytes. Copying starts at the input's current position
            // and stops at the first zero-length read. Neither stream is rewound, flushed or
            // closed.
            byte[] buffer = new byte[32160];
            int read;
            while ((read = input.Read(buffer, 0, buffer.Length)) > 0) output.Write(buffer, 0, read);
        }

        /// <see cref="http://stackoverflow.com/questions/230128/how-do-i-copy-the-contents-of-one-stream-to-another"/>
        public static byte[] ReadFully(this Stream input) {
            // Null input gives null instead of throwing. Otherwise the bytes from the current
            // position to the end are copied into a fresh array.
            if (input == null) return null;
            using (var stream = new MemoryStream()) {
                input.CopyTo(stream);
                return stream.ToArray();
            }
        }

        public static byte[] ToByteArray(this Stream input) {
            // A MemoryStream returns its whole buffer no matter where Position is, while any other
            // stream is read from its current position. So a half-read MemoryStream and a
            // half-read FileStream give different results.
            var memstream = input as MemoryStream;
            return memstream != null ? memstream.ToArray() : ReadFully(input);
        }

        public static void SaveJpeg(this Image image, Stream stream, long compression = 96) {
            var myEncoderParameters = new EncoderParameters(1);
            // Quality is clamped into 25..100 before it is passed as the single encoder parameter.
            // For example, 10 becomes 25, 150 becomes 100 and the default 96 stays 96.
            myEncoderParameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, Math.Max(25, Math.Min(compression, 100L)));

            var jgpEncoder = GetEncoder(ImageFormat.Jpeg);
            image.Save(stream, jgpEncoder, myEncoderParameters);
        }

        public static void SaveJpeg(this Image image, string filename, long compression = 96) {
            var myEncoderParameters = new EncoderParameters(1);
            // Same clamping and codec lookup as the Stream overload, but the image is written to a
            // file path instead.
            myEncoderParameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, Math.Max(25, Math.Min(compression, 100L)));

            var jgpEncoder = GetEncoder(ImageFormat.Jpeg);
            image.Save(filename, jgpEncoder, myEncoderParameters);
        }

        private static ImageCodecInfo GetEncoder(ImageFormat format) {
            // Takes the first installed codec whose FormatID equals the format's Guid.
            // FirstOrDefault gives null when none matches.
            return ImageCodecInfo.GetImageDecoders().FirstOrDefault(codec => codec.FormatID == format.Guid);
        }

        /// <summary>
        /// With the error flag set to true, any call to this overload fails to compile. Callers
        /// must switch to the WebImageFormat overload.
        /// </summary>
        [Obsolete("Please use the same method with the WebImageFormat parameter.", true)]
        public static string GetImgSrc(this Bitmap img, PngOrJpeg exportFormat, long jpegQuality = 96) {
            using (var ms = new MemoryStream()) {
                if (exportFormat == PngOrJpeg.Png) {
                    img.Save(ms, ImageFormat.Png);
                } else {
                    SaveJpeg(img, ms, jpegQuality);
                }

                // The MIME prefix is joined in before String.Format runs, so {0} is the only
                // placeholder, giving "data:image/png;base64,<bytes>".
                return String.Format("data:image/" + (exportFormat == PngOrJpeg.Png ? "png" : "jpeg") + ";base64,{0}", Convert.ToBase64String(ms.ToArray()));
            }
        }

        public static string GetImgSrc(this Bitmap img, WebImageFormat exportFormat, long jpegQuality = 96) {
            using (var ms = new MemoryStream()) {
                // JPEG goes through SaveJpeg so that jpegQuality applies. Every other format is
                // saved with the ImageFormat from ToImageFormat, and the quality value is ignored
                // for it.
                if (exportFormat == WebImageFormat.Jpeg) {
                    SaveJpeg(img, ms, jpegQuality);
                } else {
                    img.Save(ms, exportFormat.ToImageFormat());
                }

                // The subtype text comes from ToInfix, and FromImgSrc later checks that same text
                // with IsSupported.
                return String.Format("data:image/" + exportFormat.ToInfix() + ";base64,{0}", Convert.ToBase64String(ms.ToArray()));
            }
        }

        /// <summary>
        /// Bad input does not throw: any failure returns false with a message and a null img. On
        /// success the message stays null.
        /// </summary>
        public static bool FromImgSrc(this string imgSource, out Bitmap img, out string message) {
            message = null;
            img = null;

            try {
                // The lazy type group stops at the first comma. For "data:image/png;base64,QUJD",
                // type is "png;base64" and data is "QUJD", and IsSupported decides whether that
                // whole type text is accepted. A null source throws inside Regex.Match and ends up
                // in the catch.
                var match = Regex.Match(imgSource, "data:image/(?<type>.+?),(?<data>.+)");
                var type = match.Groups["type"].Value;

                WebImageFormat imageType;
                if (WebImageFormatExtensions.IsSupported(type, out imageType)) {
                    var m64 = match.Groups["data"].Value;
                    // Malformed base64 throws FormatException here, which the catch below turns
                    // into a false result.
                    var bytes = Convert.FromBase64String(m64);

                    // The bitmap is built from a stream that is left open for its lifetime. A GDI+
                    // bitmap may still need its source stream later, so the stream lifetime
                    // here matters if this is changed.
                    var ms = new MemoryStream(bytes);
                    img = new Bitmap(ms);
                } else {
                    message = "'" + type + "' is not a supported format.";
                    return false;
                }
            } catch (Exception ex) {
                // Setting img again keeps the out value null whichever step threw.
                img = null;
                message = ex.Message;
                return false;
            }

            return true;
        }

        public static Image ToImage(this byte[] data, bool useEmbeddedColorManagement = false) {
            if (data == null || data.Length == 0) return null;
            // The color-management flag is passed straight through to Image.FromStream.
            var ms = new MemoryStream(data);
            // The image is returned with its source stream left open. The same lifetime
            // rule as for Bitmap applies. Null or empty data returns null instead of throwing.
            return Image.FromStream(ms, useEmbeddedColorManagement);
        }

        /// <summary>
        /// Same null-or-empty rule and open-stream lifetime as ToImage. The flag is passed to the
        /// Bitmap(Stream, bool) constructor.
        /// </summary>
        public static Bitmap ToBitmap(this byte[] data, bool useColorCorrection = false) {
            if (data == null || data.Length == 0) return null;
            var ms = new MemoryStream(data);
            return new Bitmap(ms, useColorCorrection);
        }

        public static Bitmap Cutout(this Bitmap source, int left, int top, int right, int bottom) {
            // Edge coordinates become a width and height, so the right and bottom edges are
            // exclusive: left 10, right 30 gives a width of 20. The clone keeps the source pixel
            // format. A rectangle outside the bitmap makes Clone throw OutOfMemoryException.
            return source.Clone(new Rectangle(left, top, right - left, bottom - top), source.PixelFormat);
        }

        public static void PaintToImage(this Bitmap source, PortalThemeItem item, int left, int top, int right, int bottom) {
            // Paints straight onto the source bitmap. The Graphics is flushed and then disposed,
            // so all drawing is done when the method returns.
            using (var g = Graphics.FromImage(source)) {
                item.Paint(g, left, top, right, bottom, false);
                g.Flush();
            }
        }

        /// <summary>
        /// Point is a struct, so each Shift returns a moved copy and the caller's point stays
        /// unchanged.
        /// </summary>
        public static Point Shift(this Point point, int xdistance, int ydistance) {
            return new Point(point.X + xdistance, point.Y + ydistance);
        }

        public static Point Shift(this Point point, Point direction) {
            return new Point(point.X + direction.X, point.Y + direction.Y);
        }

        public static Point ShiftLeft(this Point point, int distance) {
            return new Point(point.X - distance, point.Y);
        }

        public static Point ShiftRight(this Point point, int distance) {
            return new Point(point.X + distance, point.Y);
        }

        /// <summary>
        /// Up subtracts from Y because in GDI+ coordinates Y grows downward. ShiftDown adds for the
        /// same reason.
        /// </summary>
        public static Point ShiftUp(this Point point, int distance) {
            return new Point(point.X, point.Y - distance);
        }

        public static Point ShiftDown(this Point point, int distance) {
            return new Point(point.X, point.Y + distance);
        }

        /// <summary>
        /// The PointF overloads follow the same axis rules as the Point ones, using float
        /// distances.
        /// </summary>
        public static PointF ShiftLeft(this PointF point, float distance) {
            return new PointF(point.X - distance, point.Y);
        }

        public static PointF ShiftRight(this PointF point, float distance) {
            return new PointF(point.X + distance, point.Y);
        }

        public static PointF ShiftUp(this PointF point, float distance) {
            return new PointF(point.X, point.Y - distance);
        }

        public static PointF ShiftDown(this PointF point, float distance) {
            return new PointF(point.X, point.Y + distance);
        }

        public static Rectangle Inflated(this Rectangle rect, int width, int height) {
            // The growth is centered using integer division. For width 5, Left moves by 2 and
            // Width grows by 5, so the odd extra pixel goes to the right side.
            return new Rectangle(rect.Left - width / 2, rect.Top - height / 2, rect.Width + width, rect.Height + height);
        }

        public static RectangleF Expand(this RectangleF rect, float diff) {
            // Inflate changes only this method's copy of the struct, growing it by 3 on each side
            // before diff is applied.
            rect.Inflate(3, 3);
            // diff is added on each side, and the direction flips when a size is negative. For
            // Left 10, Width 20, diff 2: after Inflate the rect has Left 7 and Width 26, and the
            // result has Left 5 and Width 30.
            return new RectangleF(rect.Width < 0 ? rect.Left + diff : rect.Left - diff, rect.Height < 0 ? rect.Top + diff : rect.Top - diff, rect.Width + diff + diff, rect.Height + diff + diff);
        }

        public static void DrawPath(this Graphics g, Pen pen, IEnumerable<PointF> points) {
            // The points are enumerated once into an array and joined in order into one open
            // figure, so the last point is not connected back to the first.
            var path = new GraphicsPath();
            path.AddLines(points.ToArray());
            g.DrawPath(pen, path);
        }

        public static void DrawRectangle(this Graphics g, Pen pen, RectangleF rect) {
            // Passes the float components to the float overload of DrawRectangle.
            g.DrawRectangle(pen, rect.Left, rect.Top, rect.Width, rect.Height);
        }

        public static void DrawFillRectangle(this Graphics g, Pen pen, Brush brush, int x, int y, int width, int height) {
            // The fill is drawn first so that it does not cover the outline drawn afterwards.
            g.FillRectangle(brush, x, y, width, height);
            g.DrawRectangle(pen, x, y, width, height);
        }

        /// <summary>
        /// Float overload with the same fill-then-outline order.
        /// </summary>
        public static void DrawFillRectangle(this Graphics g, Pen pen, Brush brush, float x, float y, float width, float height) {
            g.FillRectangle(brush, x, y, width, height);
            g.DrawRectangle(pen, x, y, width, height);
        }

        /// <summary>
        /// Rectangle overload with the same fill-then-outline order.
        /// </summary>
        public static void DrawFillRectangle(this Graphics g, Pen pen, Brush brush, Rectangle rect) {
            g.FillRectangle(brush, rect);
            g.DrawRectangle(pen, rect);
        }

        /// <summary>
        /// RectangleF overload with the same fill-then-outline order.
        /// </summary>
        public static void DrawFillRectangle(this Graphics g, Pen pen, Brush brush, RectangleF rect) {
            g.FillRectangle(brush, rect);
            g.DrawRectangle(pen, rect);
        }

        public static Rectangle Round(this RectangleF rect) {
            // Each component is rounded on its own with Math.Round's round-half-to-even rule, so
            // 2.5 becomes 2 and 3.5 becomes 4. The right edge therefore may not equal the rounded
            // X + Width of the source.
            return new Rectangle((int) Math.Round(rect.X), (int) Math.Round(rect.Y), (int) Math.Round(rect.Width), (int) Math.Round(rect.Height));
        }

        public static void AddLinePoints(this GraphicsPath path, params int[] values) {
            var points = new List<Point>();
            // Values are read as x,y pairs: (0,0, 10,0, 10,10) gives three points. An odd count
            // makes values[idx + 1] throw IndexOutOfRangeException on the last pass.
            for (var idx = 0; idx < values.Length; idx += 2) points.Add(new Point(values[idx], values[idx + 1]));
            path.AddLines(points.ToArray());
        }

        /// <summary>
        /// Float version of the same pairing. The same even-count precondition applies.
        /// </summary>
        public static void AddLinePoints(this GraphicsPath path, params float[] values) {
            var points = new List<PointF>();
            for (var idx = 0; idx < values.Length; idx += 2) points.Add(new PointF(values[idx], values[idx + 1]));
            path.AddLines(points.ToArray());
        }

        /// <summary>
        /// Lets callers write list.Add(x, y) in place of building the Point themselves.
        /// </summary>
        public static void Add(this List<Point> list, int x, int y) {
            list.Add(new Point(x, y));
        }

        public static void Add(this List<PointF> list, float x, float y) {
            list.Add(new PointF(x, y));
        }

        public static void DrawStringPad(this Graphics g, string s, Font font, Brush brush, float x, float y, StringFormat format = null) {
            // Draws the text one pixel up, down, left and right, and then at its own position, all
            // with one brush. This thickens the glyphs on the four straight sides; diagonal
            // offsets are not drawn.
            g.DrawString(s, font, brush, x, y - 1, format);
            g.DrawString(s, font, brush, x, y + 1, format);
            g.DrawString(s, font, brush, x - 1, y, format);
            g.DrawString(s, font, brush, x, y, format);
            g.DrawString(s, font, brush, x + 1, y, format);
        }

        public static void DrawStringPad(this Graphics g, string s, Font font, Brush brush, PointF p, StringFormat format = null) {
            // PointF overload with the same five draws in the same order.
            g.DrawString(s, font, brush, p.X, p.Y - 1, format);
            g.DrawString(s, font, brush, p.X, p.Y + 1, format);
            g.DrawString(s, font, brush, p.X - 1, p.Y, format);
            g.DrawString(s, font, brush, p.X, p.Y, format);
            g.DrawString(s, font, brush, p.X + 1, p.Y, format);
        }

        /// <summary>
        /// Every choice that cannot apply falls back to the plain member name. Integer needs an
        /// Int32-based enum, and the description choices need exactly one DescriptionAttribute on
        /// the member.
        /// </summary>
        public static string ToString(this Enum enumeration, EnumStringChoice choice) {
            string str = enumeration.ToString();
            TypeCode code = enumeration.GetTypeCode();

            switch (choice) {
                case EnumStringChoice.Integer:
                    if (code == TypeCode.Int32) {
                        // ChangeType converts to the Int32 underlying value, and the invariant
                        // culture keeps the minus sign fixed for negative values.
                        return ((int) Convert.ChangeType(enumeration, code)).ToString(CultureInfo.InvariantCulture);
                    }
                    break;
                case EnumStringChoice.Description:
                    var description = enumeration.GetType().GetField(str).GetCustomAttributes(typeof(DescriptionAttribute), false);
                    if (description.Length == 1) {
                        return ((DescriptionAttribute) description[0]).Description;
                    }
                    break;
                case EnumStringChoice.StandardAndDescription:
                    var standard = enumeration.GetType().GetField(str).GetCustomAttributes(typeof(DescriptionAttribute), false);
                    if (standard.Length == 1) {
                        var desc = ((DescriptionAttribute) standard[0]).Description;
                        // For member Open with description "Ready" this gives "Open (Ready)". A
                        // blank description gives just "Open".
                        return str + (string.IsNullOrWhiteSpace(desc) ? "" : " (" + desc + ")");
                    }
                    break;
                case EnumStringChoice.IntegerAndDescription:
                case EnumStringChoice.DescriptionAndInteger:
                    if (code == TypeCode.Int32) {
                        var number = (int) Convert.ChangeType(enumeration, code);
                        var description2 = enumeration.GetType().GetField(str).GetCustomAttributes(typeof(DescriptionAttribute), false);
                        if (description2.Length == 1) {
                            // For value 3 with description "Ready", IntegerAndDescription gives "3
                            // - Ready" and DescriptionAndInteger gives "Ready - 3". Both need an
                            // Int32 base and exactly one attribute, or else the name is returned.
                            return string.Format(choice == EnumStringChoice.IntegerAndDescription ? "{0} - {1}" : "{1} - {0}", number.ToString(CultureInfo.InvariantCulture), ((DescriptionAttribute) description2[0]).Description);
                        }
                    }
                    break;
            }

            return str;
        }

        public static IEnumerable<Enum> GetFlags(this Enum enumeration) {
            // Gives each defined member whose bits are all set in the value, in GetValues order. A
            // zero-valued member is always included, because HasFlag with zero returns true, and
            // defined combined members show up next to their parts.
            return Enum.GetValues(enumeration.GetType()).Cast<Enum>().Where(enumeration.HasFlag);
        }

        [Obsolete("Please use direct property IsDatFormat.", true)]
        public static bool IsDatFormat(this TransferItemKind kind) => kind.Extension == SchemaFileKind.Dat;

        [Obsolete("Please use direct property IsUuxComponent.", true)]
        public static bool IsUuxComponent(this TransferItemKind kind) => kind.Context.In(TransferItemKind.ItemContext.UuxInfrastructure);

        public static bool IsEnum<T>(this int value, out T enumValue) where T : struct {
            // The IsEnum check runs first, so IsDefined is never reached for a non-enum T. The
            // (T)(object) unboxing works only for Int32-based enums, and undefined values such as
            // unnamed flag combinations give false with default(T).
            var test = typeof(T).IsEnum && Enum.IsDefined(typeof(T), value);
            enumValue = (test ? (T) (object) value : default(T));
            return test;
        }

        public static bool IsEnum<T>(this string value, out T result) where T : struct {
            // Names are tried first with a case-sensitive match. The Int32 path, which needs a
            // defined value, runs only when Enum.TryParse fails.
            return Enum.TryParse(value, out result) || (Int32.TryParse(value, out var number) && number.IsEnum(out result));
        }

        public static bool IsEnum<T>(this string value, bool ignoreCase, out T result) where T : struct {
            // Same as above, except that ignoreCase controls how names are matched.
            return Enum.TryParse(value, ignoreCase, out result) || (Int32.TryParse(value, out var number) && number.IsEnum(out result));
        }

        public static bool IsNumberEnum<T>(this string value, out T result) where T : struct {
            result = default(T);
            // Only numeric text is accepted, and only when it is a defined value. Member names
            // give false and default(T).
            return Int32.TryParse(value, out var number) && number.IsEnum(out result);
        }

        /// <summary>Extracts a complete message from exception and all its inner exceptions.</summary>
        public static string AllText(this Exception exception) {
            // Collects each exception's message and stack trace, outer first. Every inner message
            // gets the "Inner Exception: " prefix, so the first entry is the only one without it.
            var list = new List<string>();
            var flag = false;

            while (exception != null) {
                list.Add((flag ? "Inner Exception: " : "") + exception.Message);
                list.Add(exception.StackTrace);

                exception = exception.InnerException;
                flag = true;
            }

            return list.Join(Environment.NewLine, StringSplitOptions.None);
        }

        public static T GetDefaultValue<T>() where T : struct {
            var enumType = typeof(T);
            // Reads DefaultValueAttribute from the type T itself, not from its members. With no
            // attribute, default(T) is returned. The attribute value must box exactly a T, or else
            // the unboxing cast throws InvalidCastException.
            var defaultValueAttributes = (DefaultValueAttribute[])enumType.GetCustomAttributes(typeof(DefaultValueAttribute), false);
            return defaultValueAttributes.Length == 0 ? default(T) : (T) defaultValueAttributes[0].Value;
        }

        public static object GetDefaultValue(this Type type) {
            // Value types get a zero instance from Activator, so typeof(int) gives a boxed 0.
            // Reference types give null.
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }

        [Pure]
        public static bool TryParseVersion(this string value, out Version version) {
            if (Version.TryParse(value, out version)) return true; // At least two parts
            if (!Int32.TryParse(value, out var major)) return false; // Attempt single-part

            // A bare integer such as "7" becomes 7.0. Its Build and Revision stay unset, which
            // Version reports as -1.
            version = new Version(major, 0);
            return true;
        }

        public static bool EqualsTo(this Version thisVersion, Version version, int significant = 3) {
            // significant is clamped to 1..4, so 0 compares Major only and 9 compares all four
            // parts.
            significant = Math.Max(significant, 1);
            significant = Math.Min(significant, 4);

            int[] verParts = { thisVersion.Major, thisVersion.Minor, thisVersion.Build, thisVersion.Revision };
            int[] testParts = { version.Major, version.Minor, version.Build, version.Revision };

            var ret = true;
            // Stops at the first component that differs. Because unset parts are -1, 1.2 against
            // 1.2.0 with the default of 3 is false at Build.
            for (var idx = 0; idx < significant && ret; idx++) {
                ret = verParts[idx] == testParts[idx];
            }

            return ret;
        }

        public static bool EqualsTo(this Version thisVersion, int major, int minor, int build, int revision) {
            // Compares all four parts exactly. A version with no Revision holds -1, so it never
            // equals revision 0.
            int[] verParts = { thisVersion.Major, thisVersion.Minor, thisVersion.Build, thisVersion.Revision };
            int[] testParts = { major, minor, build, revision };

            var ret = true;
            for (var idx = 0; idx < 4 && ret; idx++) {
                ret = verParts[idx] == testParts[idx];
            }

            return ret;
        }

        public static bool EqualsTo(this Version thisVersion, int major, int minor, int build) {
            // Ignores Revision, but Build must match exactly, so an unset Build of -1 does not
            // equal 0.
            int[] verParts = { thisVersion.Major, thisVersion.Minor, thisVersion.Build };
            int[] testParts = { major, minor, build };

            var ret = true;
            for (var idx = 0; idx < 3 && ret; idx++) {
                ret = verParts[idx] == testParts[idx];
            }

            return ret;
        }

        public static bool EqualsTo(this Version thisVersion, int major, int minor) {
            // Only Major and Minor are compared.
            int[] verParts = { thisVersion.Major, thisVersion.Minor };
            int[] testParts = { major, minor };

            var ret = true;
            for (var idx = 0; idx < 2 && ret; idx++) {
                ret = verParts[idx] == testParts[idx];
            }

            return ret;
        }

        public static bool LargerThan(this Version thisVersion, int major, int minor, int build, int revision) {
            // Uses Version ordering, where unset parts count as -1.
            return thisVersion > new Version(major, minor, build, revision);
        }

        public static bool LargerThan(this Version thisVersion, int major, int minor, int build) {
            return thisVersion > new Version(major, minor, build);
        }

        public static bool LargerThan(this Version thisVersion, int major, int minor) {
            // The constructed version has Build -1, so 1.2.0 LargerThan(1, 2) is true because 0 >
            // -1.
            return thisVersion > new Version(major, minor);
        }

        public static bool LargerOrEqual(this Version thisVersion, int major, int minor, int build, int revision) {
            // Same ordering rule as LargerThan, with equality also accepted.
            return thisVersion >= new Version(major, minor, build, revision);
        }

        public static bool LargerOrEqual(this Version thisVersion, int major, int minor, int build) {
            return thisVersion >= new Version(major, minor, build);
        }

        public static bool LargerOrEqual(this Version thisVersion, int major, int minor) {
            return thisVersion >= new Version(major, minor);
        }

        public static bool LessThan(this Version thisVersion, int major, int minor, int build, int revision) {
            // An unset part of thisVersion counts as -1: 1.2 LessThan(1, 2, 0) is true.
            return thisVersion < new Version(major, minor, build, revision);
        }

        public static bool LessThan(this Version thisVersion, int major, int minor, int build) {
            return thisVersion < new Version(major, minor, build);
        }

        public static bool LessThan(this Version thisVersion, int major, int minor) {
            return thisVersion < new Version(major, minor);
        }

        public static bool LessOrEqual(this Version thisVersion, int major, int minor, int build, int revision) {
            // Inclusive form of LessThan, with the same -1 rule for unset parts.
            return thisVersion <= new Version(major, minor, build, revision);
        }

        public static bool LessOrEqual(this Version thisVersion, int major, int minor, int build) {
            return thisVersion <= new Version(major, minor, build);
        }

        public static bool LessOrEqual(this Version thisVersion, int major, int minor) {
            return thisVersion <= new Version(major, minor);
        }

        public static void Save(this MailMessage message, string fileName) {
            // Writes the message to a file through the framework's internal MailWriter, found by
            // reflection. FileMode.Create replaces any existing file.
            var assembly = typeof(SmtpClient).Assembly;
            var mailWriterType = assembly.GetType("System.Net.Mail.MailWriter");

            using (var stream = new FileStream(fileName, FileMode.Create)) {
                // The writer is built over the open FileStream through its non-public constructor
                // that takes a Stream.
                var constructor = mailWriterType.GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic, null,
                    new[] { typeof (Stream) }, null);

                var mailWriter = constructor.Invoke(new object[] { stream });
                var sendMethod = typeof(MailMessage).GetMethod("Send", BindingFlags.Instance | BindingFlags.NonPublic);

                if (sendMethod != null) {
                    // The internal Send takes either two or three arguments depending on the
                    // runtime. The parameter count picks the matching list, with true filling the
                    // extra flags.
                    sendMethod.Invoke(message, BindingFlags.Instance | BindingFlags.NonPublic, null, sendMethod.GetParameters().Length == 3 ? new[] { mailWriter, true, true } : new[] { mailWriter, true }, null);
                }

                // Close is invoked on the writer while the FileStream is still open, so buffered
                // output reaches the file before the using block disposes the stream.
                var closeMethod = mailWriter.GetType().GetMethod("Close", BindingFlags.Instance | BindingFlags.NonPublic);
                if (closeMethod != null) {
                    closeMethod.Invoke(mailWriter, BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { }, null);
                }
            }
        }

        public static PairList<string> NvcToPairs(this NameValueCollection collection) {
            var pairs = new PairList<string>();
            // Flattens a multi-valued key into one pair per value, keeping the value order. Keys
            // whose GetValues is null are skipped.
            foreach (var key in collection.AllKeys) {
                var values = collection.GetValues(key);
                if (values != null) {
                    foreach (var value in values) pairs.Add(key, value);
                }
            }

            return pairs;
        }

        public static int Minutes(this EscalationManager.WorkingPeriod period) {
            // A period whose EndTime is before its StartTime gives 0, not a negative number: start
            // 600, end 540 gives 0.
            return Math.Max(0, period.EndTime - period.StartTime);
        }

        public static GenericResult<string> SerializeJson<T>(this T obj, Encoding /*optional*/ encoding = null, bool indent = false, string indentChars = "\t") {
            // A null object gives a result carrying a message instead of being serialized.
            // Failures during serializing come back as a result built from the exception, not as a
            // throw.
            if (obj == null) return new GenericResult<string>(true, "", "Parameter object is null.");
            if (encoding == null) encoding = Encoding.UTF8;

            try {
                var serializer = new DataContractJsonSerializer(typeof(T), new DataContractJsonSerializerSettings { UseSimpleDictionaryFormat = true });

                using (var stream = new MemoryStream()) {
                    // ownsStream is true, so disposing the writer also closes the MemoryStream.
                    // Its ToArray still works after closing, and the dispose runs first so that
                    // all output is flushed.
                    using (var writer = JsonReaderWriterFactory.CreateJsonWriter(stream, encoding, true, indent, indentChars)) {
                        serializer.WriteObject(writer, obj);
                        writer.Flush();
                    }

                    // Decodes with the same encoding used for writing, so the bytes and text stay
                    // consistent.
                    return new GenericResult<string>(encoding.GetString(stream.ToArray()));
                }
            } catch (Exception ex) {
                return new GenericResult<string>(ex);
            }
        }

        /// <summary>
        /// Same path as SerializeJson, but it returns the encoded bytes without turning them back
        /// into text.
        /// </summary>
        public static GenericResult<byte[]> SerializeJsonBinary<T>(this T obj, Encoding /*optional*/ encoding = null, bool indent = false, string indentChars = "\t") {
            if (obj == null) return new GenericResult<byte[]>(true, new byte[0], "Parameter object is null.");
            if (encoding == null) encoding = Encoding.UTF8;

            try {
                var serializer = new DataContractJsonSerializer(typeof(T), new DataContractJsonSerializerSettings {UseSimpleDictionaryFormat = true});

                using (var stream = new MemoryStream()) {
                    using (var writer = JsonReaderWriterFactory.CreateJsonWriter(stream, encoding, true, indent, indentChars)) {
                        serializer.WriteObject(writer, obj);
                        writer.Flush();
                    }

                    return new GenericResult<byte[]>(stream.ToArray());
                }
            } catch (Exception ex) {
                return new GenericResult<byte[]>(ex);
            }
        }
    
        public static GenericResult<T> DeserializeJson<T>(this string data, string contentType = "application/json") {
            // Null or empty text gives a failure result straight away. The listed types are
            // handled directly: string is returned as is, JsonValue types are parsed, and
            // XmlDocument or XDocument are loaded as XML.
            if (string.IsNullOrEmpty(data)) return new GenericResult<T>(false, default(T), "Parameter string is empty");

            object t = null;

            try {
                if (typeof(T) == typeof(string)) {
                    t = data;
                } else if (typeof(JsonValue).IsAssignableFrom(typeof(T))) {
                    t = JsonValue.Parse(data);
                } else if (typeof(T) == typeof(XmlDocument)) {
                    var doc = new XmlDocument();
                    doc.LoadXml(data);
                    t = doc;
                } else if (typeof(T) == typeof(XDocument)) {
                    using (var reader = XmlReader.Create(new StringReader(data))) {
                        t = XDocument.Load(reader);
                    }
                }

                // t stays null only when T is none of the special types, so only then is a
                // serializer used.
                if (t != null) return new GenericResult<T>((T) t);

                // The text is encoded as UTF-16, and both serializers are expected to detect that
                // encoding from the bytes. The JSON path uses the simple dictionary format, like
                // SerializeJson.
                using (var ms = new MemoryStream(Encoding.Unicode.GetBytes(data))) {
                    // Any content type that contains "json" in any case, such as "text/json;
                    // charset=utf-8", uses the JSON serializer. Anything else, such as
                    // "application/xml", goes to DataContractSerializer.
                    if (contentType.ContainsString("json", StringComparison.OrdinalIgnoreCase)) {
                        var settings = new DataContractJsonSerializerSettings { UseSimpleDictionaryFormat = true };
                        var serializer = new DataContractJsonSerializer(typeof(T), settings);
                        return new GenericResult<T>((T)serializer.ReadObject(ms));
                    } else {
                        var serializer = new DataContractSerializer(typeof(T));
                        return new GenericResult<T>((T)serializer.ReadObject(ms));
                    }
                }
            } catch (Exception ex) {
                return new GenericResult<T>(ex);
            }
        }

        public static string ToEcmaString(this string value) {
            var encoded = new StringBuilder();

            foreach (var c in value) {
                Pair<string, string> replace;
                // Each character is looked up in EcmaCharacters, and the mapped First text is used
                // when there is one. Any other character is copied unchanged.
                encoded.Append(EcmaCharacters.TryGetValue(c, out replace) ? replace.First : c.ToString());
            }

            // The escaped text is wrapped in double quotes, so an empty input gives two quote
            // characters.
            return "\"" + encoded + "\"";
        }

        public static string ToEcmaValue(this object value, bool dateAsMilliseconds = false) {
            // The order of checks matters: null and DBNull become the null literal, numbers are
            // written with the invariant culture so the decimal separator is '.', and bools become
            // lowercase literals.
            if (value == null || value is DBNull) return "null";
            if (value.IsNumber(false)) return Convert.ToString(value, CultureInfo.InvariantCulture);
            if (value is bool b) return b ? "true" : "false";
            // When the flag is true, the date is written as Unix milliseconds. When it is false, it
            // is written as a quoted RFC1123 string.
            if (value is DateTime time) return dateAsMilliseconds ? time.ToUnixTimestampMilliseconds().ToString(CultureInfo.InvariantCulture) : "\"" + time.ToString("r", CultureInfo.InvariantCulture) + "\"";
            // Anything not matched above is written as a quoted, escaped string of its ToString()
            // text.
            return value.ToString().ToEcmaString();
        }
    }
}
