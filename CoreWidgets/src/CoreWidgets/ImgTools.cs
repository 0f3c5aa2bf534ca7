using System;
using System.Drawing;
using System.Drawing.Imaging;
using LcdStudio.Base;

namespace CoreWidgets
{
    /// <summary>
    /// Frames of animated images, and the reduction of a picture to the two display colours: the
    /// picture is scaled to the wanted size, and a pixel brighter than its threshold is lit
    /// (CoreSettings.ColorOn), the others are CoreSettings.ColorOff; inverted swaps the two.
    /// </summary>
    public static class ImgTools
    {
        private const int PropertyTagFrameDelay = 0x5100;
        private const int PropertyTagLoopCount = 0x5101;

        private static readonly int[,] Bayer2 = { { 0, 2 }, { 3, 1 } };

        public static int GetFrameCount(Image image)
        {
            if (Array.IndexOf(image.FrameDimensionsList, FrameDimension.Time.Guid) < 0)
                return 1;
            return image.GetFrameCount(FrameDimension.Time);
        }

        /// <summary>
        /// The frame's delay in milliseconds; the image holds hundredths of a second, four bytes a
        /// frame (or only those of its active frame).
        /// </summary>
        public static int IntGetFrameTime(Image image, int frame)
        {
            byte[] delays = Property(image, frame, PropertyTagFrameDelay);
            if (delays == null)
                return 0;
            return BitConverter.ToInt32(delays, delays.Length >= (frame + 1) * 4 ? frame * 4 : 0) * 10;
        }

        /// <summary>
        /// 0 means for ever.
        /// </summary>
        public static int GetLoopCount(Image image)
        {
            byte[] count = Property(image, 0, PropertyTagLoopCount);
            if (count == null)
                return 0;
            return BitConverter.ToInt16(count, 0);
        }

        private static byte[] Property(Image image, int frame, int id)
        {
            if (GetFrameCount(image) > 1)
                image.SelectActiveFrame(FrameDimension.Time, frame);
            if (Array.IndexOf(image.PropertyIdList, id) < 0)
                return null;
            return image.GetPropertyItem(id).Value;
        }

        public static Bitmap GetFrame(Image image, int frame)
        {
            if (GetFrameCount(image) > 1)
                image.SelectActiveFrame(FrameDimension.Time, frame);
            return new Bitmap(image);
        }

        public static Bitmap LevelBased(Image image, double level, Size size, bool inverted)
        {
            double[,] light = Brightness(image, size);
            for (int y = 0; y < size.Height; y++)
                for (int x = 0; x < size.Width; x++)
                    light[x, y] = light[x, y] > level ? 1 : 0;
            return TwoColours(light, inverted);
        }

        public static Bitmap Bayer2x2(Image image, Size size, bool inverted)
        {
            return Ordered(image, size, inverted, 2);
        }

        public static Bitmap Ordered4x4(Image image, Size size, bool inverted)
        {
            return Ordered(image, size, inverted, 4);
        }

        public static Bitmap Ordered16x16(Image image, Size size, bool inverted)
        {
            return Ordered(image, size, inverted, 16);
        }

        /// <summary>
        /// Floyd-Steinberg: each pixel's rounding error is passed on to the pixels right of and
        /// below it.
        /// </summary>
        public static Bitmap Floyd(Image image, Size size, bool inverted)
        {
            double[,] light = Brightness(image, size);
            for (int y = 0; y < size.Height; y++)
            {
                for (int x = 0; x < size.Width; x++)
                {
                    double old = light[x, y];
                    light[x, y] = old > 0.5 ? 1 : 0;
                    double error = old - light[x, y];
                    Spread(light, x + 1, y, error * 7 / 16);
                    Spread(light, x - 1, y + 1, error * 3 / 16);
                    Spread(light, x, y + 1, error * 5 / 16);
                    Spread(light, x + 1, y + 1, error / 16);
                }
            }
            return TwoColours(light, inverted);
        }

        private static void Spread(double[,] light, int x, int y, double error)
        {
            if (x >= 0 && x < light.GetLength(0) && y < light.GetLength(1))
                light[x, y] += error;
        }

        /// <summary>
        /// Ordered dither with the Bayer matrix of the given size (2, 4 or 16).
        /// </summary>
        private static Bitmap Ordered(Image image, Size size, bool inverted, int matrix)
        {
            double[,] light = Brightness(image, size);
            for (int y = 0; y < size.Height; y++)
                for (int x = 0; x < size.Width; x++)
                    light[x, y] = light[x, y] > (Bayer(x % matrix, y % matrix, matrix) + 0.5) / (matrix * matrix) ? 1 : 0;
            return TwoColours(light, inverted);
        }

        private static int Bayer(int x, int y, int matrix)
        {
            if (matrix == 1)
                return 0;
            int half = matrix / 2;
            return 4 * Bayer(x % half, y % half, half) + Bayer2[y / half, x / half];
        }

        /// <summary>
        /// The picture scaled to size, as brightness from 0 to 1 per pixel; transparency darkens.
        /// </summary>
        private static double[,] Brightness(Image image, Size size)
        {
            Bitmap scaled = new Bitmap(size.Width, size.Height, PixelFormat.Format32bppArgb);
            Graphics g = Graphics.FromImage(scaled);
            g.DrawImage(image, 0, 0, size.Width, size.Height);
            g.Dispose();
            double[,] light = new double[size.Width, size.Height];
            for (int y = 0; y < size.Height; y++)
            {
                for (int x = 0; x < size.Width; x++)
                {
                    Color c = scaled.GetPixel(x, y);
                    light[x, y] = (0.299 * c.R + 0.587 * c.G + 0.114 * c.B) * c.A / (255.0 * 255.0);
                }
            }
            scaled.Dispose();
            return light;
        }

        private static Bitmap TwoColours(double[,] lit, bool inverted)
        {
            Bitmap result = new Bitmap(lit.GetLength(0), lit.GetLength(1), PixelFormat.Format32bppArgb);
            for (int y = 0; y < result.Height; y++)
                for (int x = 0; x < result.Width; x++)
                    result.SetPixel(x, y, (lit[x, y] == 1) != inverted ? CoreSettings.ColorOn : CoreSettings.ColorOff);
            return result;
        }
    }
}
