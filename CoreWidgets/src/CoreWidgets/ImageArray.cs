/*
 * Converts every frame of a possibly animated image into a one-bit BitImage using the chosen
 * dithering style, and draws a selected frame on request. The constructor stores the target size
 * and runs ProcessImage once. ProcessImage reads the frame count, per-frame times and loop count
 * through ImgTools and fills one slot per frame. DrawImage is the only drawing path. It refuses
 * destinations whose size differs from the stored size and frame indexes past the end, so callers
 * must keep their bitmap at the size the array was built for.
 */
using System;
using System.Drawing;

namespace CoreWidgets
{
    public class ImageArray : IDisposable
    {
        private BitImage[] _InternalImages;
        private int _FrameCount;
        private int _LoopCount;
        private Size _Size;

        /// <summary>
        /// Gets the <see cref="BitImage"/> at index index.
        /// </summary>
        public BitImage this[int index]
        {
            get
            {
                return _InternalImages[index];
            }

        }

        /// <summary>
        /// Returns without drawing when the destination size does not match or Frame is too large.
        /// A negative Frame reaches the array index and throws.
        /// </summary>
        public void DrawImage(int Frame,Bitmap Destination)
        {
            if (_Size != Destination.Size)
            {
                return;
            }
            if (Frame >= _FrameCount)
            {
                return; 
            }
            _InternalImages[Frame].Draw(Destination);
        }

        public int FrameCount
        {
            get { return _FrameCount; }
            set { _FrameCount = value; }
        }


        public int LoopCount
        {
            get { return _LoopCount; }
            set { _LoopCount = value; }
        }

        public ImageArray(Image image,SizeMode sizeMode,Size size,DitherStyle dither,bool Inverted)
        {
            
            _Size = size;

            ProcessImage(image, sizeMode, size, dither, Inverted);
        }

        private void ProcessImage(Image Image, SizeMode SizeMode, Size size, DitherStyle Dither, bool Inverted)
        {
            // The source Image is locked for the whole conversion. ImageRender locks the same
            // object while it loads and rebuilds.
            lock (Image)
            {

                _FrameCount = ImgTools.GetFrameCount(Image);
                // Disposes frames left from an earlier run before the slots are replaced.
                if (_InternalImages != null)
                {
                    for (int i = 0; i < _InternalImages.Length; ++i)
                    {
                        _InternalImages[i].Dispose();

                    }
                }
                GC.Collect();
                _InternalImages = new BitImage[_FrameCount];
                Size newSize;
                // FitToSize scales every frame to the requested size, and any other mode keeps the
                // image's own pixel size. DrawImage still compares against the requested size, so
                // BitImage.Draw clips frames larger than the destination.
                if (SizeMode == SizeMode.FitToSize)
                {
                    newSize = size;
                }
                else
                {
                    newSize = new Size(Image.Width, Image.Height);
                }


                for (int frame = 0; frame < _FrameCount; frame++)
                {
                    // An exception while reading or converting one frame is contained to that
                    // frame, so a damaged frame does not stop the rest.
                    try
                    {
                        int ms = ImgTools.IntGetFrameTime(Image, frame);
                        switch (Dither)
                        {


                            case DitherStyle.Level_Based:
                                {
                                    _InternalImages[frame] = new BitImage(ImgTools.LevelBased(ImgTools.GetFrame(Image, frame), 0.5,
                                                              newSize, Inverted), ms);
                                    break;
                                }

                            case DitherStyle.Bayer:
                                {
                                    _InternalImages[frame] = new BitImage(ImgTools.Bayer2x2(ImgTools.GetFrame(Image, frame), newSize,
                                                   Inverted), ms);
                                    break;

                                }


                            case DitherStyle.Floyd:
                                {
                                    _InternalImages[frame] = new BitImage(ImgTools.Floyd(ImgTools.GetFrame(Image, frame), newSize,
                                                 Inverted), ms);
                                    break;
                                }


                            case DitherStyle.Ordered4x4:
                                {
                                    _InternalImages[frame] = new BitImage(ImgTools.Ordered4x4(ImgTools.GetFrame(Image, frame), newSize,
                                                 Inverted), ms);
                                    break;
                                }


                            case DitherStyle.Ordered16x16:
                                {
                                    _InternalImages[frame] = new BitImage(ImgTools.Ordered16x16(ImgTools.GetFrame(Image, frame), newSize,
                                                   Inverted), ms);
                                    break;
                                }
                        }
                    }
                    catch
                    {
                        // The placeholder uses the image's own size, not newSize. It is built with
                        // the one-argument BitImage constructor, so its frame time is 0.
                        Bitmap b = new Bitmap(Image.Width, Image.Height);
                        Graphics g = Graphics.FromImage(b);
                        using (Font font = new Font("Arial", 10))
                        using (SolidBrush brush = new SolidBrush(LcdStudio.Base.CoreSettings.ColorOn))
                            g.DrawString("Error Decoding frame", font, brush, 0, 0);
                        g.Dispose();
                        _InternalImages[frame] = new BitImage(b);
                        // The bitmap can be disposed here because BitImage keeps only the
                        // converted bit stream and the size.
                        b.Dispose();
                    }
                }
                // The loop count comes from the source image. ImageRender reads it to decide when
                // an animation stops on its last frame.
                LoopCount = ImgTools.GetLoopCount(Image);
            }



        }




        #region Implementation of IDisposable

        /// <summary>
        /// Frames are disposed in place; the array itself is kept.
        /// </summary>
        public void Dispose()
        {
            if (_InternalImages != null)
            {
                for (int i = 0; i < _InternalImages.Length; i++)
                {
                    _InternalImages[i].Dispose();
                }
            }
        }
        #endregion
    }
}
