/*
 * Writes pixels straight into a bitmap's memory. LockBitmap locks the whole image read-write in
 * its own format and records the bytes per pixel, SetPixel writes at stride-based offsets, and
 * UnlockBitmap releases the lock.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Valnonex.CUSTUtility.Core
{
    /// <summary>Direct pixel access to a 24- or 32-bit bitmap between LockBitmap and UnlockBitmap.</summary>
    public class UnsafeBitmap
    {
        private BitmapData _data;
        private int _bytesPerPixel;

        public UnsafeBitmap(Bitmap bitmap) { Bitmap = bitmap; }

        public Bitmap Bitmap { get; }

        public void LockBitmap()
        {
            _data = Bitmap.LockBits(new Rectangle(0, 0, Bitmap.Width, Bitmap.Height), ImageLockMode.ReadWrite, Bitmap.PixelFormat);
            _bytesPerPixel = Image.GetPixelFormatSize(Bitmap.PixelFormat) / 8;
        }

        /// <summary>Writes blue, green, red (and alpha for 32-bit) at x, y.</summary>
        public void SetPixel(int x, int y, IHeightmapPixel pixel)
        {
            // Rows are stride bytes apart, which can be more than width times bytes per pixel. At
            // 24 bits and width 10 the stride is 32, so x 2, y 1 lands at 32 + 6 = 38.
            var offset = y * _data.Stride + x * _bytesPerPixel;
            Marshal.WriteByte(_data.Scan0, offset, pixel.Blue);
            Marshal.WriteByte(_data.Scan0, offset + 1, pixel.Green);
            Marshal.WriteByte(_data.Scan0, offset + 2, pixel.Red);
            if (_bytesPerPixel == 4) Marshal.WriteByte(_data.Scan0, offset + 3, pixel.Alpha);
        }

        public void UnlockBitmap()
        {
            if (_data != null) Bitmap.UnlockBits(_data);
            _data = null;
        }
    }
}
