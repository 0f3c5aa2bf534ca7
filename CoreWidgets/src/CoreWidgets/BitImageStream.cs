using System.Drawing;
using LcdStudio.Base;

namespace CoreWidgets
{
    public partial class BitImage
    {
        /// <summary>
        /// One bit per pixel, row by row with no padding between rows, low bit first in each byte;
        /// a bit is set where the pixel is CoreSettings.ColorOn.
        /// </summary>
        private static byte[] GetHorizontalBitStream(Bitmap bitmap)
        {
            int on = CoreSettings.ColorOn.ToArgb();
            byte[] data = new byte[(bitmap.Width * bitmap.Height + 7) / 8];
            int bit = 0;
            for (int y = 0; y < bitmap.Height; y++)
            {
                for (int x = 0; x < bitmap.Width; x++)
                {
                    if (bitmap.GetPixel(x, y).ToArgb() == on)
                        data[bit / 8] |= (byte)(1 << (bit % 8));
                    bit++;
                }
            }
            return data;
        }
    }
}
