// Stand-in for the application platform: gzip-packed texts as the data layer stores them.
using System.IO;
using System.IO.Compression;
using System.Text;

namespace talnerex.SPS.Utility
{
    public static class GZipHelper
    {
        public static byte[] Zip(string text)
        {
            using (var packed = new MemoryStream())
            {
                using (var zip = new GZipStream(packed, CompressionMode.Compress))
                {
                    byte[] bytes = Encoding.UTF8.GetBytes(text ?? "");
                    zip.Write(bytes, 0, bytes.Length);
                }
                return packed.ToArray();
            }
        }

        /// <summary>The text of gzip-packed UTF-8 bytes (null for null).</summary>
        public static string Unzip(byte[] data)
        {
            if (data == null) return null;
            using (var zip = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
            using (var reader = new StreamReader(zip, Encoding.UTF8))
                return reader.ReadToEnd();
        }
    }
}
