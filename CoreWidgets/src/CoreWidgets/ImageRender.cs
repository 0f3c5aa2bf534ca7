/*
 * Numeric widget that shows a still or animated picture on the LCD canvas as one-bit frames. The
 * source Image arrives through Picture, XmlImage, the drop dialog or a watched file. ProcessImage
 * turns it into an ImageArray sized to the widget, but outside design mode that rebuild happens
 * only when forced. Each Render first recreates the scratch bitmap when a FitToSize widget changes
 * size. It then chooses the frame, from the data value in Position mode or from elapsed time
 * otherwise, draws it through the scratch bitmap onto _Canvas and advances the animation for the
 * next call. CurFrame, CurrentRun and LastFlip carry the animation state between renders.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.IO;
using System.Drawing.Imaging;
using LcdStudio.Base;
using LcdStudio.CoreInterfaces;
using LcdStudio.Core.Services;


namespace CoreWidgets
{
    public class ImageRender : AbstractNumericWidget
    {
        private SizeMode _SizeMode;
        /// <summary>
        /// Index of the frame the next Render draws; ProcessImage and Reset set it back to 0.
        /// </summary>
        private int CurFrame = 0;
        protected Image Image = null;
        private ImageArray _ImageArray;
        private bool Inverted;
        private Size LastSize;
        /// <summary>
        /// Set only by Reset. The animation itself uses the ImageArray's loop count.
        /// </summary>
        private int LoopCount;
        /// <summary>
        /// Number of the current pass through the frames, starting at 1. It is compared with the
        /// ImageArray loop count to decide when to hold on the last frame.
        /// </summary>
        private int CurrentRun;
        DataAffection _Affection = DataAffection.Position;
        /// <summary>
        /// Time of the last timed frame advance. MinValue makes the first elapsed time very large,
        /// so the first timed render both resets the run count and advances.
        /// </summary>
        DateTime LastFlip = DateTime.MinValue;

        private DitherStyle Dither = DitherStyle.Floyd;
        private FileSystemWatcher fsw;
        string _FileName = "";

        /// <summary>
        /// Size the frames were last built for by the resize check. The value (0,0) makes the first
        /// FitToSize render with a non-empty size rebuild.
        /// </summary>
        public Size PrevSize = new Size(0, 0);

        /// <summary>
        /// Scratch bitmap the frame is drawn into. Its size must equal the size the ImageArray was
        /// built for, or DrawImage draws nothing.
        /// </summary>
        private Bitmap _InternalImage=null;

        public ImageRender()
        {
          

     IEventService eventService =((IEventService)ServiceManager.GetService(typeof(IEventService)));
         eventService.SubscribeEvent(typeof  (CorePlugins.Gui.ColorsChanged),new EventCallback(ColorsChangedHandler));


        }
        public void ColorsChangedHandler(CoreEvent e)
        {
            // The rebuild is not forced, so colour changes reach the frames only in design mode.
            ProcessImage();

        }

        /// <summary>
        /// Also stops the file watcher and unsubscribes the colour-change handler registered in
        /// the constructor.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            if (_ImageArray != null)
            {
                _ImageArray.Dispose();
            }
            if (Image != null)
            {
                Image.Dispose();
            }
            if (fsw != null)
            {
                fsw.Dispose();
            }
             IEventService eventService = ((IEventService)ServiceManager.GetService(typeof(IEventService)));
         eventService.UnsubscribeEvent(typeof  (CorePlugins.Gui.ColorsChanged),new EventCallback(ColorsChangedHandler));

        }

        public override void SetRunMode(RunMode mode)
        {
            base.SetRunMode(mode);
            // The rebuild is forced, so frames are built for the new mode even outside design
            // mode. In Playlist mode the source picture is then released and only the built frames
            // remain. Later non-forced rebuilds return early because Image is null.
            ProcessImage(true);
            
            if (mode == RunMode.Playlist && Image != null)
            {
                Image.Dispose();
                Image = null;
            }
            
        }

       




        public DataAffection Affection
        {
            get { return _Affection; }
            set { _Affection = value; }
        }




        [ReadOnly(true)]
        public string FileName
        {
            get { return _FileName; }
            set
            {
                // An empty value is ignored, so the path cannot be cleared here. The old watcher
                // is always replaced, and a new one is made only if the file exists, yet the path
                // is stored either way.
                if (value != "")
                {
                    if (fsw != null)
                    {
                        fsw.Dispose();
                    }

                    if (File.Exists(value))
                    {
                        FileInfo f = new FileInfo(value);
                        // Watches the file's directory, filtered to its name. Changed is raised on
                        // a thread-pool thread, not the UI thread.
                        fsw = new System.IO.FileSystemWatcher(f.DirectoryName, f.Name);
                        fsw.Changed += new FileSystemEventHandler(fsw_Changed);
                        fsw.EnableRaisingEvents = true;
                    }
                    _FileName = value;

                }
                
            }
        }

       
      



        public SizeMode SizeMode
        {
            get { return _SizeMode; }
            set
            {
                // Each of these three setters rebuilds the frames (in design mode only) and marks
                // the widget for redraw.
                _SizeMode = value;
                ProcessImage();
                SetDirty();
            }
        }

        public DitherStyle Dithering
        {
            get{ return Dither;}
            set { Dither = value;
            ProcessImage();
            SetDirty();
            }
        }

        public bool Invert
        {
            get { return Inverted; }
            set { Inverted = value;
            ProcessImage();
            SetDirty();



            }
        }

       
        [Browsable(false)]
        public string XmlImage
        {
            get
            {
                // Serialises the current source picture, not the dithered frames.
                return Base64Encoder.Encode(Image);
            }
            set {
                // When a path is set and the file exists, the file on disk wins over the stored
                // data, so edits made to the file are picked up on load. Otherwise the stored data
                // is decoded.
                if (_FileName != "")
                {
                    
                    if (File.Exists(_FileName))
                    {
                        Image = LoadImage(_FileName);
                    }
                    else
                    {
                        Image = (System.Drawing.Image)Base64Encoder.Decode(value);
                    }

                }
                else
                {
                    Image = (System.Drawing.Image)Base64Encoder.Decode(value);
                }
               
                ProcessImage();
                SetDirty();
                


            }
        }

        private Image LoadImage(string FileName)
        {
            // The whole file is copied into a MemoryStream and the file stream closed. An Image
            // made by Image.FromStream needs its stream for its whole life, so this way the file
            // itself is not held open. The MemoryStream is left open for the same reason.
            FileStream fs = new FileStream(FileName, FileMode.Open);
            MemoryStream memstreamImage = new MemoryStream();
            byte[] buf = new byte[fs.Length];
            fs.Read(buf, 0, (int)fs.Length);
            memstreamImage.Write(buf, 0, (int)fs.Length);
            fs.Close();
            buf = null;

            return Image.FromStream(memstreamImage);
        }

       

        /// <summary>
        /// Without force, frames are rebuilt only in design mode. The frame position and run
        /// counter are reset even when nothing is rebuilt, but not when Image is null.
        /// </summary>
        protected void ProcessImage(bool force)
        {
            if (Image == null)
            {
                return;
            }

            if (_RunMode == RunMode.Design || force)
            {
                lock (Image)
                {
                    // Frames are built at the widget's current size, which must later match
                    // _InternalImage for drawing to happen.
                    _ImageArray = new ImageArray(Image, _SizeMode, this.rect.Size,Dithering, Inverted);

                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    GC.Collect();
                }
            }
            CurFrame = 0;
            CurrentRun = 1;
        }

        protected void ProcessImage()
        {
            this.ProcessImage(false);
        }

        [Editor(typeof(MyImageEditor), typeof(UITypeEditor))]
        [XmlIgnore]
        public Image Picture
        {
            get
            {
                return Image;
            }
            set
            {
                this.Image = value;
                ProcessImage();
                SetDirty();
            }
        }

        public void Image_FrameChanged(object sender, EventArgs e)
        {

            try
            {
                // Exceptions from the frame update are swallowed, including the one from locking a
                // null Image.
                lock (Image)
                {
                    ImageAnimator.UpdateFrames();
                }
            }
            catch
            {
            }
        }




        




   




        public override bool AfterDrop()
        {
            Application.DoEvents();
            base.AfterDrop();
            OpenFileDialog ofd = new OpenFileDialog();
              ofd.Filter = "All Image Files (bmp, gif, jpg, png,ico)|*.bmp;*.gif;*.jpg;*.png;*.ico|All files (*.*)|*.*";
          
            ofd.RestoreDirectory = true;
            if (ofd.ShowDialog() == DialogResult.OK)
            {
                 // Setting FileName first starts watching the chosen file, even if loading it then
                 // fails.
                 FileName = ofd.FileName;
                try
                {
                    IDisplayManager m_displayManager = (IDisplayManager)ServiceManager.GetService(typeof(IDisplayManager));
                     LcdStudio.Core.InternalPlugins.AbstractGraphicDisplay display = (LcdStudio.Core.InternalPlugins.AbstractGraphicDisplay)m_displayManager.GetDisplay().Display;
                    FileStream fs = new FileStream(ofd.FileName, FileMode.Open);
                    MemoryStream memstreamImage = new MemoryStream();
                    byte[] buf = new byte[fs.Length];
                    fs.Read(buf, 0, (int)fs.Length);
                    memstreamImage.Write(buf, 0, (int)fs.Length);
                    fs.Close();
                    buf = null;

                    Image = Image.FromStream(memstreamImage);

                    fs.Close();


                    lock (Image)
                    {
                        // When the picture is no wider than the display, the widget takes the
                        // picture's size. RealSize is then set on the field directly, skipping the
                        // setter's rebuild. Wider pictures keep the current widget size and mode,
                        // and the forced rebuild below covers both cases.
                        if (Image.Width <= display.Width)
                        {
                            base.Width = Image.Width;
                            base.Height = Image.Height;
                            this._SizeMode = SizeMode.RealSize;
                        }
                        ProcessImage(true);

                        return true;
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error loading image " + ex.ToString());
                }
            }

            return false;
        }



        #region Implementation of IUpdatable

        public override void Reset()
        {
            // Restarts at the first frame; the run counter is left as it is.
            LoopCount = ImgTools.GetLoopCount(Image);
            CurFrame = 0;
        }

        private void CheckForResizeAndReprocessImage()
        {
            // Only FitToSize widgets react to a resize. They record the new size, request a
            // rebuild and recreate the scratch bitmap at that size.
            if (PrevSize != rect.Size && _SizeMode == SizeMode.FitToSize)
            {
                PrevSize = rect.Size;
                ProcessImage();
                if (_InternalImage != null)
                    _InternalImage.Dispose();
                // Premultiplied 32-bit ARGB, made at the widget size so it matches frames built
                // from rect.Size.
                _InternalImage = new Bitmap(rect.Size.Width, rect.Height, PixelFormat.Format32bppPArgb);
                
            }
            // in case we get dataItem after rendering started pointer still null so create it here
            if (_InternalImage == null)
            {
                _InternalImage = new Bitmap(rect.Size.Width, rect.Height, PixelFormat.Format32bppPArgb);
            }
        }

        private void CalculateFrameForPositionBasedWidget()
        {


            // In Position mode the data value picks the frame directly. Example with 10 frames: a
            // normalized value of 0.35 gives frame 3, and 1.0 gives 10, which is clamped to 9.
            if (base.LcdDataItem != null && _Affection == DataAffection.Position)
            {
                this.CalcValues();
                int framecount = _ImageArray.FrameCount;



                int newframe = (int)(_normalizedValue * framecount);

                if (newframe > framecount - 1)
                {
                    newframe = framecount - 1;

                }


                this.CurFrame = newframe;

            }

             // Wraps the frame index back into range after a resize or rebuild, or after the
             // speed mode has run it on by more than one round.
             while (_ImageArray.FrameCount <= CurFrame)
                {
                    // Example with 4 frames: a CurFrame of 9 becomes 5, then 1.
                    CurFrame -= _ImageArray.FrameCount;
                }

        }

        private void CalculateNextFrame()
        {

            // Timed mode runs when there is no data item or the data sets speed. Position mode
            // never advances by time.
            if (base.LcdDataItem == null || (base.LcdDataItem != null && _Affection == DataAffection.Speed))
            {

                TimeSpan span = DateTime.Now.Subtract(LastFlip);
                // After a pause of more than two seconds, loop counting starts again from the
                // first run.
                if (span.TotalMilliseconds > 2000)
                {
                    CurrentRun = 1;
                }
                int frametimedelay = _ImageArray[CurFrame].FrameMs;
                if (DataKey != null)
                {
                    this.CalcValues();
                    // The data value both shortens the delay and skips frames, one frame per
                    // started 0.3 of value. Example: 0.7 with a 100 ms frame gives a 30 ms delay
                    // and three extra frames (at 0.7, 0.4 and 0.1). The loop consumes
                    // _normalizedValue, leaving it at or below zero.
                    frametimedelay = (int)(frametimedelay * (1 - _normalizedValue));
                    while (_normalizedValue > 0d)
                    {
                        CurFrame += 1;

                        _normalizedValue -= 0.3d;
                    }

                }

                // LastFlip moves only on a timed advance, so elapsed time keeps growing across
                // renders until the delay has passed.
                if (span.TotalMilliseconds > frametimedelay)
                {
                    CurFrame += 1;


                    if (CurFrame >= _ImageArray.FrameCount)
                    {
                        // A loop count of 0 wraps to the first frame every time. Otherwise each
                        // wrap counts a run until the loop count is reached, and after that the
                        // last frame is held.
                        if (_ImageArray.LoopCount == 0)
                        {
                            CurFrame = 0;
                        }
                        else
                        {
                            if (CurrentRun < _ImageArray.LoopCount)
                            {
                                // This loop uses greater-than, so a CurFrame equal to FrameCount
                                // is left as is. The wrap in CalculateFrameForPositionBasedWidget
                                // brings it to 0 on the next render.
                                while (CurFrame > _ImageArray.FrameCount)
                                {
                                    CurFrame -= _ImageArray.FrameCount;
                                }
                                if (CurFrame<0)
                                {
                                    CurFrame = 0;
                                }
                                CurrentRun++;
                            }
                            else
                            {
                                CurFrame = _ImageArray.FrameCount - 1;
                            }
                        }
                    }
                    LastFlip = System.DateTime.Now;
                }

            }

        }



        public override void Render()
        {
            Graphics g = Graphics.FromImage(_Canvas);
            try
            {
                g.Clear(Color.Transparent);
                // in case we selected external image file rendering mode and pathname is wrong
                // image remains null so create pen to draw content size rectangle
                if (_ImageArray == null)
                {
                    Pen offpen = new Pen(LcdStudio.Base.CoreSettings.ColorOn);
                    g.DrawRectangle(offpen, new Rectangle(0, 0, rect.Width - 1, rect.Height - 1));
                    offpen.Dispose();
                    return;
                }

                // The resize check runs first, so the scratch bitmap exists and matches the frame
                // size. The next frame is computed after drawing, so in timed mode this render
                // shows the frame chosen by the previous one.
                if (_ImageArray.FrameCount != 0)
                {
                    CheckForResizeAndReprocessImage();
                    CalculateFrameForPositionBasedWidget();
                    _ImageArray.DrawImage(CurFrame, _InternalImage);

                    g.DrawImageUnscaled(_InternalImage, 0, 0);

                    CalculateNextFrame();
                }
                else
                {


                    Pen offpen = new Pen(LcdStudio.Base.CoreSettings.ColorOn);
                    g.DrawRectangle(offpen, new Rectangle(0, 0, rect.Width - 1, rect.Height - 1));
                    offpen.Dispose();
                }

            }
            catch (Exception ex)
            {
                // Errors go to the console, and the canvas keeps whatever was drawn before the
                // failure.
                Console.WriteLine(ex.ToString());
            }
            finally
            {
                g.Dispose();
            
            }

        }


        #endregion

        /// <summary>
        /// Reloads and rebuilds when the watched file changes, in any run mode. Errors are ignored,
        /// since the file may still be being written.
        /// </summary>
        private void fsw_Changed(object sender, FileSystemEventArgs e)
        {
            Console.WriteLine(e.FullPath);
            Console.WriteLine(e.Name);
            
            try
            {

                
                // The designer renders under the canvas lock, so the swap waits for a render in
                // progress; forced, so frames are rebuilt outside design mode too.
                lock (_Canvas)
                {
                    Image =  LoadImage(_FileName);
                    ProcessImage(true);
                }

            }
            catch
            {

            }

        }

        private void fsw_Deleted(object sender, FileSystemEventArgs e)
        {

            Console.WriteLine("prrr");

        }

    }
}
