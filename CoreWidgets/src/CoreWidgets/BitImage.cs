/*
 * Holds one monochrome frame as a packed bit stream and paints it onto a bitmap. The constructor
 * records the source size and converts the bitmap with GetHorizontalBitStream. Draw later walks
 * that stream row by row, one bit per source pixel, and writes ColorOn pixels through a locked
 * FastBitmap over a background cleared to ColorOff. FrameMs carries the frame's delay for the
 * animation code that owns the frame.
 */
using System;
using System.Drawing;

namespace CoreWidgets
{
    public partial class BitImage : IDisposable
    {
        /// <summary>
        /// One bit per pixel, least significant bit first. Rows follow each other without padding,
        /// so a row can start in the middle of a byte.
        /// </summary>
        private byte[] _RawData;
        private int _FrameMS;
        private int _Width;
        private int _Height;




        public int FrameMs
        {
            get { return _FrameMS; }
            set { _FrameMS = value; }
        }

        public BitImage(Bitmap bitmap,int frameMS)
        {
            _Width = bitmap.Width;
            _Height = bitmap.Height;
            _RawData=GetHorizontalBitStream(bitmap);
            _FrameMS = frameMS;
        }

        public BitImage(Bitmap bitmap)
            : this(bitmap, 0)
        {
        }

        #region IDisposable Members

        /// <summary>
        /// Only drops the reference to the bit stream; the object holds nothing else to release.
        /// </summary>
        public void Dispose()
        {
            if (_RawData != null)
            {
                _RawData = null;
            }
        }

        #endregion

        public unsafe void Draw( Bitmap Destination)
        {
            int width = _Width;
            int height = _Height;
           
            // Rows past the destination's bottom are never visited. Columns are clipped inside the
            // loop instead, so the bit position stays aligned with the source rows.
            if (width > Destination.Width)
            {
                width = Destination.Width;
            }
            if (height > Destination.Height)
            {
                height = Destination.Height;
            }
           
            LcdStudio.Utility.PixelData c;
            c = new LcdStudio.Utility.PixelData();
            c.red = LcdStudio.Base.CoreSettings.ColorOn.R;
            c.green = LcdStudio.Base.CoreSettings.ColorOn.G;
            c.blue = LcdStudio.Base.CoreSettings.ColorOn.B;
            c.alpha = LcdStudio.Base.CoreSettings.ColorOn.A;




            LcdStudio.Utility.FastBitmap fb = new LcdStudio.Utility.FastBitmap(Destination);

            // The background is cleared through GDI+, and that Graphics is disposed before
            // LockBitmap. Direct pixel writes then start from ColorOff, and bits that are 0 are
            // never written.
            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(Destination);
            g.Clear(LcdStudio.Base.CoreSettings.ColorOff);
            g.Dispose();
            fb.LockBitmap();
            
            try
            {
                int currByte = 0;
                int currBitMask = 1;
                byte currbyte = _RawData[0];
                for (int y = 0; y < height; y++)
                {
                    // Example with a source width of 10: row 0 uses bits 0–7 of byte 0 and bits
                    // 0–1 of byte 1. Row 1 then starts at bit 2 of byte 1.
                    for (int x = 0; x < _Width; x++)
                    {

                        // A mask of 0x100 means all eight bits of the current byte have been used,
                        // so reading moves to the next byte at bit 0.
                        if (currBitMask == 0x100)
                        {
                            currBitMask = 1;
                            currByte++;
                            try
                            {
                                currbyte = _RawData[currByte];
                            }
                            catch
                            {
                                Console.WriteLine("WTF");
                            }
                        }
                        // Bits past the destination's right edge are read but not drawn.
                        if (x < width && (currbyte & currBitMask) == currBitMask)
                        {
                            (*fb[x, y]) = c;

                        }
                        currBitMask = currBitMask << 1;

                       
                       
                     

                    }

                }


            }
            finally
            {
                // Unlocking in finally runs whether or not the pixel loop throws.
                fb.UnlockBitmap();
            }
        

            


        }
    }
}
