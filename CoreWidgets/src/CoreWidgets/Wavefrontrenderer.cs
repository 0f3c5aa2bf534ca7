/*
 * Draws a 3D model loaded from a file as a spinning, shaded shape on the widget canvas in
 * CoreSettings' on and off colours. Render loads and scales the model lazily and caches it in wf.
 * The FileName and scale setters clear that cache, so the next frame reloads the model. Each frame
 * turns the model by angles that grow with the time since construction, projects it and draws the
 * sorted faces in grey or as outlines onto a scratch bitmap. That bitmap is then dithered in the
 * chosen style and copied onto the canvas. A bound data value, when present, feeds into the
 * projection.
 */
using System;
using System.Drawing;
using System.Xml.Serialization;
using LcdStudio.Base;
using Math3d;
using ZedGraph;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using LcdStudio.CoreInterfaces;

namespace CoreWidgets
{
	public class WaveFrontRenderer : AbstractNumericWidget
	{
		#region Var's
		/// <summary>
		/// Cached model; null means the next Render must load it again, either because a setter
		/// cleared it or because the last load failed.
		/// </summary>
		WaveFrontObj wf;

		Vector _Scale = new Vector(10, 10, 10);
		/// <summary>
		/// Rotation is timed from this moment, set when the widget is constructed.
		/// </summary>
		DateTime _Start = DateTime.Now;
		string _FileName = "";
        DitherStyle _DitherStyle = DitherStyle.Ordered16x16;
        /// <summary>
        /// Each speed multiplies elapsed seconds, so with 30 the X angle passed to Rotate reaches
        /// 60 after two seconds.
        /// </summary>
        int _RotXSpeed = 30;
        int _RotYSpeed = 10;
        int _RotZSpeed = 5;
        /// <summary>
        /// Recomputed every frame from elapsed time rather than accumulated.
        /// </summary>
        double rotx, roty, rotz;
        bool _Invert = false;
        RenderMode _RenderMode = RenderMode.Solid;
		#endregion

		#region Properties
        [Category("Drawing")]
        public RenderMode RenderMode
        {
            set { _RenderMode = value; }
            get { return _RenderMode; }
        }

        [Category("Drawing")]
        public DitherStyle DitherStyle
        {
            set { _DitherStyle = value; }
            get { return _DitherStyle; }
        }

        [Editor(typeof(FileNameEditor), typeof(UITypeEditor))]
		public string FileName
		{
			get
			{
				return _FileName;
			}

			set
			{
				_FileName = value;
				// Dropping the model makes the next Render load the new file.
				wf = null;
			}
		}

		[Category("Rotation Speed"), DisplayName("X")]
		public int RotXSpeed
		{
			get
			{
				return _RotXSpeed;
			}

			set
			{
				_RotXSpeed = value;
			}
		}

		[Category("Rotation Speed"), DisplayName("Y")]
		public int RotYSpeed
		{
			get
			{
				return _RotYSpeed;
			}

			set
			{
				_RotYSpeed = value;
			}
		}

		[Category("Rotation Speed"), DisplayName("Z")]
		public int RotZSpeed
		{
			get
			{
				return _RotZSpeed;
			}

			set
			{
				_RotZSpeed = value;
			}
		}

		[Category("Drawing")]
		public bool Invert
		{
			get
			{
				return _Invert;
			}

			set
			{
				_Invert = value;
			}
		}

		[Category("Scale"), DisplayName("X")]
		public double Scale_X
		{
			get
			{
				return _Scale.X;
			}

			set
			{
				Scale = new Vector(value, _Scale.Y, _Scale.Z); ;
			}
		}

		[Category("Scale"), DisplayName("Y")]
		public double Scale_Y
		{
			get
			{
				return _Scale.Y;
			}

			set
			{
				Scale = new Vector(_Scale.X, value, _Scale.Z); ;
			}
		}

		[Category("Scale"), DisplayName("Z")]
		public double Scale_Z
		{
			get
			{
				return _Scale.Z;
			}

			set
			{
				Scale = new Vector(_Scale.X, _Scale.Y, value); ;
			}
		}

        /// <summary>
        /// Private; setting it clears wf, so the next Render reloads the file and applies the new
        /// factors once to the fresh model.
        /// </summary>
        Vector Scale
        {
            get
            {
                return _Scale;
            }

            set
            {
                _Scale = value;
                wf = null;
            }
        }

		#endregion

		#region Rendering

        public override void Render()
        {

            // Load and scale share one try, so a failure in either leaves wf null and shows the
            // cross; while it keeps failing, every frame retries the load.
            if (wf == null)
            {
                try
                {
                    wf = WaveFrontObj.Load(_FileName);
                    wf.Scale(_Scale.X, _Scale.Y, _Scale.Z);
                }
                catch
                {
                    wf = null;
                }
            }

            Graphics g = Graphics.FromImage(_Canvas);
            g.Clear(CoreSettings.ColorOff);

            // Placeholder for a missing or unreadable model: a cross from corner to corner.
            if (wf == null)
            {
                Pen cross = new Pen(CoreSettings.ColorOn);
                g.DrawLine(cross, 0, 0, Width, Height);
                g.DrawLine(cross, Width, 0, 0, Height);
                cross.Dispose();
                g.Dispose();
                return;
            }


            // Faces are drawn in greyscale on a black scratch bitmap, which the dither step below
            // turns into the canvas image.
            Bitmap bmp_in = new Bitmap(Width, Height);
            Graphics g2 = Graphics.FromImage(bmp_in);
            g2.Clear(Color.Black);

            // Milliseconds since _Start; each speed scales it per second, e.g. 1500 ms at
            // RotYSpeed 10 gives roty 15.
            double angle = DateTime.Now.Subtract(_Start).TotalMilliseconds;
            rotx = angle * _RotXSpeed / 1000;
            roty = _RotYSpeed * angle / 1000;
            rotz = _RotZSpeed * angle / 1000;

            // Runs before Map2d, which reads _normalizedValue when Data is set.
            CalcValues();

            wf.Rotate(rotx, roty, rotz);

            // Without data the last projection argument is fixed at 1; with data it is 0.1 plus
            // the normalised value, so a value of 0 still gives 0.1. The scale factors follow the
            // widget size, e.g. Width 120 gives 3.0.
            if (Data == null)
            {
                wf.Map2d(255, Width / 2, Height / 2, Width / 40.0, Height / 40.0, 1);
            }
            else
            {
                wf.Map2d(255, Width / 2, Height / 2, Width / 40.0, Height / 40.0, 0.1 + _normalizedValue);
            }

            wf.SortFaces();

            Vector l = new Vector(1, 1, 1);

            // Faces are visited in the order SortFaces left in wf.Order, so later faces paint over
            // earlier ones.
            for (int i2 = wf.Faces.Count, j2 = 0; j2 < i2; j2++)
            {
                int i = (int)wf.Order[j2];
                int[] face = (int[])wf.Faces[i];
                Point[] pnts = new Point[face.Length];
                int sum = 0;
                for (int j = 0; j < face.Length; j++)
                {
                    int index = face[j];
                    Point point = (Point)wf.Vectors2D[index];
                    pnts[j] = point;
                    // Each vertex adds 128 plus 128 times its dot product with the light direction
                    // (1,1,1); a dot product of 0.5 adds 192.
                    sum += 128 + (int)(Vector.DotProduct((Vector)wf.RotatedVectors[face[j]], l) * 128);
                }
                // A face whose drawing throws is skipped, and the remaining faces are still drawn.
                try
                {
                    // The shade averages the face's vertices and is kept within 0..255.
                    int c = Math.Max(0, Math.Min(255, sum / face.Length));
                    // Wireframe ignores the shade and outlines each face in the on colour.
                    switch (_RenderMode)
                    {
                        case RenderMode.Solid: //solid render
                            using (SolidBrush shade = new SolidBrush(Color.FromArgb(c, c, c))) g2.FillPolygon(shade, pnts);
                            break;

                        case RenderMode.WireFrame: //wireframe render
                            using (Pen edge = new Pen(CoreSettings.ColorOn)) g2.DrawPolygon(edge, pnts);
                            break;
                    }
                }
                catch
                {
                }
            }

            Bitmap bmp_out = null;

            // Each style passes the greyscale bitmap and the Invert flag to its ImgTools routine;
            // the level-based one also takes 0.5.
            switch (_DitherStyle)
            {
                case DitherStyle.Level_Based:
                    bmp_out = ImgTools.LevelBased(bmp_in, 0.5, bmp_in.Size, _Invert);
                    break;

                case DitherStyle.Bayer:
                    bmp_out = ImgTools.Bayer2x2(bmp_in, bmp_in.Size, _Invert);
                    break;

                case DitherStyle.Floyd:
                    bmp_out = ImgTools.Floyd(bmp_in, bmp_in.Size, _Invert);
                    break;

                case DitherStyle.Ordered4x4:
                    bmp_out = ImgTools.Ordered4x4(bmp_in, bmp_in.Size, _Invert);
                    break;

                case DitherStyle.Ordered16x16:
                    bmp_out = ImgTools.Ordered16x16(bmp_in, bmp_in.Size, _Invert);
                    break;
            }


            // The dithered result is drawn at the origin of the cleared canvas; both bitmaps and
            // both Graphics objects are released afterwards.
            g.DrawImageUnscaled(bmp_out, 0, 0);

            g2.Dispose();
            g.Dispose();
            bmp_in.Dispose();
            bmp_out.Dispose();
        }

		#endregion
	}
}
