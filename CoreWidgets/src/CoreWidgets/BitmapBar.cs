/*
 * Draws a horizontal bar from one base image cut into a left cap, a right cap, an empty middle
 * segment and a filled middle segment. The cut positions come from a string array of column
 * numbers, either set through Settings or read along with the image from a text file. CutBaseImage
 * re-slices the image whenever the settings or the image change. Draw then tiles filled segments
 * followed by empty ones between the caps according to Value.
 */
using System;
using System.Drawing;

namespace CoreWidgets
{
    internal class BitmapBar
    {
        private string[] _Settings;

        private Bitmap _BaseImage = null;
        private Bitmap _LeftImage = null;
        private Bitmap _RightImage = null;
        private Bitmap _MiddleClear = null;
        private Bitmap _MiddleFill = null;

        private int _Top = 0;
        private int _Bottom = 0;
        /// <summary>
        /// _Left is the left cap's width and _right the column where the right cap begins.
        /// </summary>
        private int _Left = 0;
        private int _right = 0;


        //Track for the largest image segment...we will cut
        //the clear segment from there.
        private int _ClearStart = 0;
        private int _ClearEnd = 0;

        /// <summary>
        /// Column range of the filled segment in the base image; its width is end minus start.
        /// </summary>
        private int _FilledStart = 0;
        private int _FilledEnd = 0;

        private double _Min = 0;
        private double _Max = 1;
        private double _Value = 0;

        public BitmapBar()
        {
        }

        public string [] Settings
        {
            get { return _Settings; }
            set { 
                SettingsFromArray(value);
                CutBaseImage();
            }
        }

        public string XmlImage
        {
            get { return Base64Encoder.Encode(_BaseImage); }
            set { 
                _BaseImage = (Bitmap)Base64Encoder.Decode(value);
                CutBaseImage();
            }
        }

        public double Min
        {
            get { return _Min; }
            set { _Min = value; }
        }

        public double Max
        {
            get { return _Max; }
            set { _Max = value; }
        }

        public double Value
        {
            get { return _Value; }
            set { _Value = value; }
        }

        /// <summary>
        /// Entries 1 to 6 must be integers in the order left, right, clear start, clear end, filled
        /// start, filled end; entry 0 is the image file name read by LoadFromFile and is not parsed
        /// here.
        /// </summary>
        private void SettingsFromArray(string[] Data)
        {
            _Settings = Data;
          
            _Left = int.Parse(Data[1]);
            _right = int.Parse(Data[2]);
        
            _ClearStart = int.Parse(Data[3]) ;
            _ClearEnd = int.Parse(Data[4]) ;
            _FilledStart = int.Parse(Data[5]) ;
            _FilledEnd = int.Parse(Data[6]) ;

            
        }

        
        private void CutBaseImage()
        {
            // Until the cut points differ and an image is present, the previous slices are kept;
            // each slice width must be positive for the Bitmap constructor.
            if (_Left != _right && _ClearStart != _FilledEnd && _BaseImage != null)
            {
                // The slices cut before are released first.
                if (_LeftImage != null) _LeftImage.Dispose();
                _LeftImage = new Bitmap(_Left, _BaseImage.Height);
                Graphics g = Graphics.FromImage(_LeftImage);

                g.DrawImageUnscaled(_BaseImage, 0, 0);
                g.Dispose();

                if (_RightImage != null) _RightImage.Dispose();
                _RightImage = new Bitmap(_BaseImage.Width - _right, _BaseImage.Height);
                g = Graphics.FromImage(_RightImage);

                // Drawing at -_right shifts column _right to 0, so with a 100-pixel image and
                // _right 90 the 10-pixel right cap holds columns 90 to 99.
                g.DrawImageUnscaled(_BaseImage, -_right, 0);
                g.Dispose();

                if (_MiddleClear != null) _MiddleClear.Dispose();
                _MiddleClear = new Bitmap(_ClearEnd - _ClearStart, _BaseImage.Height);
                g = Graphics.FromImage(_MiddleClear);

                g.DrawImageUnscaled(_BaseImage, -(_ClearStart), 0);
                g.Dispose();

                if (_MiddleFill != null) _MiddleFill.Dispose();
                _MiddleFill = new Bitmap(_FilledEnd - _FilledStart, _BaseImage.Height);
                g = Graphics.FromImage(_MiddleFill);

                g.DrawImageUnscaled(_BaseImage, -(_FilledStart), 0);
                g.Dispose();
                
            }
        }
        
        private void LoadFromFile(string file)
        {
            System.IO.FileInfo  f = new System.IO.FileInfo(file);
            // The first line names the image, relative to the settings file's folder; the whole
            // line array is then used as settings.
            string[] data = System.IO.File.ReadAllLines(file);

            //load the default bitmap
            _BaseImage = new Bitmap(f.Directory.FullName + System.IO.Path.DirectorySeparatorChar + data[0]);
            _BaseImage = ImgTools.LevelBased(_BaseImage, 0.5, _BaseImage.Size, true);
            
            SettingsFromArray(data);
            CutBaseImage();            

        }

        public BitmapBar(string file)
        {
            LoadFromFile(file);
        }

        public void Draw(Graphics g,int width)
        {
            g.Clear(Color.Transparent);
            g.DrawImageUnscaled(_LeftImage, 0, 0);
            
            int middle = width - _LeftImage.Width - _RightImage.Width;
            // Integer division drops leftover pixels: width 120, caps of 10 each and an 8-pixel
            // clear segment give middle 100 and count 12, and a Value of 0.5 gives 6 filled and 6
            // clear segments.
            int count = middle / _MiddleClear.Width;
            
            int filled = (int)(Value * count);
            int notfilled = count - filled;

            // Tiling starts at _Left, the left cap's width; filled segments advance by their own
            // width, which may differ from the clear segment's.
            int Leftstart = _Left;

            for (int i = 0; i < filled; i++)
            {
                g.DrawImageUnscaled(_MiddleFill, Leftstart, 0);
                Leftstart += _MiddleFill.Width;
            }
            for (int i = 0; i < notfilled; i++)
            {
                g.DrawImageUnscaled(_MiddleClear, Leftstart, 0);
                Leftstart += _MiddleClear.Width;
            }

            g.DrawImageUnscaled(_RightImage, Leftstart, 0);
            Leftstart += _RightImage.Width;
            System.Console.WriteLine(Leftstart.ToString());
        }
        
    }
}
