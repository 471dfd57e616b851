using System;
using System.Drawing.Imaging;

namespace Valnonex.CUSTUtility.Core
{
    /// <summary>How the image formats of web pages map to the drawing formats and to data URLs.</summary>
    public static class WebImageFormatExtensions
    {
        public static ImageFormat ToImageFormat(this WebImageFormat format) => format == WebImageFormat.Jpeg ? ImageFormat.Jpeg : ImageFormat.Png;

        /// <summary>The MIME subtype: png or jpeg.</summary>
        public static string ToInfix(this WebImageFormat format) => format == WebImageFormat.Jpeg ? "jpeg" : "png";

        /// <summary>Reads the type part of a data URL ("png;base64", "jpeg", "jpg;base64").</summary>
        public static bool IsSupported(string type, out WebImageFormat format)
        {
            string subtype = (type ?? "").Split(';')[0].Trim();
            if (subtype.Equals("png", StringComparison.OrdinalIgnoreCase)) { format = WebImageFormat.Png; return true; }
            if (subtype.Equals("jpeg", StringComparison.OrdinalIgnoreCase) || subtype.Equals("jpg", StringComparison.OrdinalIgnoreCase)) { format = WebImageFormat.Jpeg; return true; }
            format = default;
            return false;
        }
    }

    /// <summary>A text column that holds binary data as "0x..." hex text.</summary>
    public class BinaryDataColumn : System.Data.DataColumn
    {
        public BinaryDataColumn(string columnName) : base(columnName, typeof(string)) { }
    }
}
