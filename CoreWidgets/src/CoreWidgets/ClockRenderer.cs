/*
 * Draws an analog clock face onto the widget canvas each time Render runs. The time comes from the
 * bound data item through the data service when one is set, otherwise from the local clock shifted
 * by OffSetMinutes. Render clears the canvas, draws the optional square border and circle, then
 * the hour and minute hands through DrawPolygon, the optional second hand, the minute ticks and
 * the hour numerals. Hands, ticks and numerals share one colour, which switches to the off colour
 * when the face is inverted. The public properties only hold the switches and font that Render
 * reads on its next pass.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using LcdStudio.Base;
using System.Xml.Serialization;
using System.Drawing.Text;
using LcdStudio.CoreInterfaces;
using System.Drawing.Drawing2D;
using System.ComponentModel;

namespace CoreWidgets
{
    [Serializable,LcdStudioWidgetEditorAttribute(typeof(ClockPanel))]
    public class ClockRenderer : AbstractWidget
    {
        private bool _circle = true;
        private bool _square = true;
        private bool _15minTicks = true;
        private bool _5minTicks = true;
        private bool _1minTicks = true;
        private bool _invertCircle;
        private bool _ShowSeconds = true;
        /// <summary>
        /// Font for the hour numerals. It is persisted through XmlFont, and when ScaleFont is on it
        /// supplies the family and style for the scaled copy.
        /// </summary>
        private Font _font = new Font("Arial", 8);
        /// <summary>
        /// Minutes added to the local time; it has no effect when a data item supplies the time.
        /// </summary>
        private int _OffSetMinutes;
        private bool _ScaleFont;
        private bool _ShowAllHours;
        private bool _ShowEvery3Hours;

        public ClockRenderer()
        {
        }


        /// <summary>
        /// Only items whose value is a DateTime are taken, since Render casts the bound value to
        /// DateTime.
        /// </summary>
        public override bool AcceptsData(LcdDataItem i)
        {
            if (i.Value.GetType()== typeof(DateTime))
                return true;
            return false;
        }


        /// <summary>
        /// On its own this draws only the numerals 3, 6, 9 and 12; ShowAllHours overrides it and
        /// draws all twelve.
        /// </summary>
        public bool ShowEvery3Hours
        {
            get { return _ShowEvery3Hours; }
            set { _ShowEvery3Hours = value; }
        }
        

        public bool ScaleFont
        {
            get { return _ScaleFont; }
            set { _ScaleFont = value; }
        }
        
        public bool ShowAllHours
        {
            get { return _ShowAllHours; }
            set { _ShowAllHours = value; }
        }
        
        /// <summary>
        /// Exposes the font as a Base64 string so XML serialization can store it. It is hidden from
        /// the property grid, and Font itself is excluded from XML, so this is the only persisted
        /// form.
        /// </summary>
        [Browsable(false)]
        public string XmlFont
        {
            get
            {
                return Base64Encoder.Encode(_font);
            }
            set
            {
                _font = (Font)Base64Encoder.Decode(value);
                SetDirty();
            }
        }

        [XmlIgnore]
        public Font Font
        {
            get { return _font; }
            set { _font = value; SetDirty(); }
        }


        public bool ShowSeconds
        {
            get { return _ShowSeconds; }
            set { _ShowSeconds = value; }
        }


        public int OffSetMinutes
        {
            get { return _OffSetMinutes; }
            set { _OffSetMinutes = value; }
        }

        public bool invertCircle
        {
            get { return _invertCircle; }
            set { _invertCircle = value;  SetDirty(); }
        }

        public bool _15minTicks_
        {
            get { return _15minTicks; }
            set { _15minTicks = value; }
        }
        
        public bool _5minTicks_
        {
            get { return _5minTicks; }
            set { _5minTicks = value; SetDirty(); }
        }
        

        public bool _1minTicks_
        {
            get { return _1minTicks; }
            set { _1minTicks = value; SetDirty(); }
        }

        
        public bool ShowCircle
        {
            get { return _circle; }
            set { _circle = value; SetDirty(); }
        }
        

        public bool ShowSquare
        {
            get { return _square; }
            set { _square = value; SetDirty(); }
        }
        public override System.Drawing.Size preferredSize
        {
            get { return new System.Drawing.Size(25, 25); }
        }

        /// <summary>
        /// Fills a diamond-shaped hand from four points: two side points 2 × thickness to each side
        /// of the centre, a tail 4 × thickness behind it and a tip fLength ahead. Angles run
        /// clockwise from twelve o'clock, because x uses sine and y subtracts cosine on a downward
        /// y axis; 0 points straight up and π/2 points right.
        /// </summary>
        private void DrawPolygon(float fCenterX, float fCenterY, float fThickness, float fLength, Color color, float fRadians, Graphics g)
        {
            double pi = Math.PI;
            PointF side1 = new PointF((float)(fCenterX + fThickness * 2.0 * Math.Sin(fRadians + pi / 2.0)), (float)(fCenterY - fThickness * 2.0 * Math.Cos(fRadians + pi / 2.0)));
            PointF side2 = new PointF((float)(fCenterX + fThickness * 2.0 * Math.Sin(fRadians - pi / 2.0)), (float)(fCenterY - fThickness * 2.0 * Math.Cos(fRadians - pi / 2.0)));
            PointF tip = new PointF((float)(fCenterX + fLength * Math.Sin(fRadians)), (float)(fCenterY - fLength * Math.Cos(fRadians)));
            PointF tail = new PointF((float)(fCenterX - fThickness * 4.0 * Math.Sin(fRadians)), (float)(fCenterY + fThickness * 4.0 * Math.Cos(fRadians)));
            PointF[] ptsTriangle = new PointF[] { side1, tail, side2, tip };
            using (SolidBrush brush = new SolidBrush(color)) g.FillPolygon(brush, ptsTriangle);
        }



        public override void Render()
        {
            // The face is redrawn from scratch on each call.
            Graphics g = Graphics.FromImage(_Canvas);
            g.Clear(CoreSettings.ColorOff);
            Color clock;
            // Inverted mode draws the hands, ticks and numerals in the off colour on a filled
            // on-colour disc.
            if (_invertCircle)
                clock = CoreSettings.ColorOff;
            else
                clock = CoreSettings.ColorOn;

            // The border and circle always use the on colour, whatever the inversion.
            Pen p_background = new Pen(CoreSettings.ColorOn);
            if (_square)
            {
                g.DrawRectangle(p_background,
                    new Rectangle(0, 0, rect.Width - 1, rect.Height - 1));
            }
            // A filled disc replaces the outline when inverted, so ShowCircle has no effect in
            // that mode.
            if (_invertCircle)
            {
                using (SolidBrush face = new SolidBrush(CoreSettings.ColorOn)) g.FillEllipse(face,
                    new Rectangle(0, 0, rect.Width - 1, rect.Height - 1));
            }
            else if (_circle)
            {
                g.DrawEllipse(p_background,
                    new Rectangle(0, 0, rect.Width - 1, rect.Height - 1));

            }

            // These are set after the border and face, so they apply to the hands, ticks and text.
            // They turn off anti-aliasing and make each drawn pixel replace what is under it,
            // which suits a one-bit LCD.
            g.SmoothingMode = SmoothingMode.None;
            g.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
            g.CompositingMode = CompositingMode.SourceCopy;

            
            
            
            
            // setup
            int CenterX;
            int CenterY;
            CenterX = rect.Width / 2;
            CenterY = rect.Height / 2;
            float pi;
            pi = (float)Math.PI;
            DateTime now;
            // With a bound item the time is read through the data service by DataKey, and
            // OffSetMinutes is not applied.
            if (this.LcdDataItem != null)
            { 
                IDataService data = (IDataService)ServiceManager.GetService(typeof(IDataService));
                now = (DateTime)data.GetValue(DataKey).Value;
            }
            else
            {
                now = DateTime.Now;
                now = now.AddMinutes(_OffSetMinutes);
            }
            
            // The hour angle moves 30 degrees per hour plus half a degree per minute; at 3:30 it
            // is (3 + 0.5) × 30 = 105 degrees. The minute hand steps 6 degrees per whole minute
            // and ignores seconds.
            float angleHour = (((now.Hour % 12)+((float)now.Minute/60)) * 6 * 5) * pi / 180;
            float angleMinute = ((now.Minute) * 6) * pi / 180;
            float angleSecond = ((now.Second) * 6) * pi / 180;

            // Arm lengths and thicknesses scale with Height, while the centre comes from rect.
            float hourArmLength = Height / 3.5F;
            float minuteArmLength = Height / 2.5F;
            float SecondsArmlength = Height / 2.1F;
            float hourArmThickness = Height / 50F;
            float minuteArmThickness = Height / 100F;

            
            // The hour hand is drawn first, so the minute hand lies on top where the two overlap.
            DrawPolygon(CenterX, CenterY, hourArmThickness, hourArmLength,
              clock, angleHour, g);
            DrawPolygon(CenterX, CenterY, minuteArmThickness, minuteArmLength,
              clock, angleMinute, g);

            // minute ticks


            Pen p;
            p = new Pen(clock);

            if (_ShowSeconds)
            {
                // The second hand is a plain line running from a short tail, one ninth of its
                // length behind the centre, out to its full length.
                using (Pen seconds = new Pen(clock, Height / 150F)) g.DrawLine(
                    seconds,
                    (float)(CenterX - ((SecondsArmlength / 9) * Math.Sin(angleSecond))),
                    (float)(CenterY + ((SecondsArmlength / 9) * Math.Cos(angleSecond))),
                    (float)(CenterX + (SecondsArmlength * Math.Sin(angleSecond))),
                    (float)(CenterY - (SecondsArmlength * Math.Cos(angleSecond))));
            }

            for (int n = 0; n < 60; n++)
            {
                // Tick radii scale separately with width and height, so the ticks follow an oval
                // on a non-square widget. At width 100 the major ticks run from 70/1.5 ≈ 46.7 to
                // 70/1.65 ≈ 42.4 pixels out, and minor ticks end at 70/1.55 ≈ 45.2.
                double x = Width * .7; // radius multiplier, wide oval
                double y = Height * .7; // radius multiplier, tall oval
                // Quarter ticks use the same coordinates as five-minute ticks, so they only show
                // on their own when _5minTicks_ is off.
                if (_15minTicks_)
                    if ((n % 15) == 0)
                        g.DrawLine(p,
                            (float)(CenterX + (x / 1.5) * Math.Sin(n * 6 * pi / 180)),
                            (float)(CenterY - (y / 1.5) * Math.Cos(n * 6 * pi / 180)),
                            (float)(CenterX + (x / 1.65) * Math.Sin(n * 6 * pi / 180)),
                            (float)(CenterY - (y / 1.65) * Math.Cos(n * 6 * pi / 180)));
                // When five-minute ticks are off, the shorter one-minute tick is drawn at every
                // position, multiples of five included.
                if (_5minTicks_ && (n % 5) == 0)
                {
                    g.DrawLine(p,
                        (float)(CenterX + (x / 1.5) * Math.Sin(n * 6 * pi / 180)),
                        (float)(CenterY - (y / 1.5) * Math.Cos(n * 6 * pi / 180)),
                        (float)(CenterX + (x / 1.65) * Math.Sin(n * 6 * pi / 180)),
                        (float)(CenterY - (y / 1.65) * Math.Cos(n * 6 * pi / 180)));
                }
                else if (_1minTicks_)
                    g.DrawLine(p,
                            (float)(CenterX + (x / 1.5) * Math.Sin(n * 6 * pi / 180)),
                            (float)(CenterY - (y / 1.5) * Math.Cos(n * 6 * pi / 180)),
                            (float)(CenterX + (x / 1.55) * Math.Sin(n * 6 * pi / 180)),
                            (float)(CenterY - (y / 1.55) * Math.Cos(n * 6 * pi / 180)));
                if ((n % 5) == 0)
                {
                    if (ShowAllHours || ShowEvery3Hours)
                    {
                        // n counts minutes, so n / 5 is the hour position, and position 0 is
                        // labelled 12.
                        int hour = n/5;
                        if (hour == 0)
                            hour = 12;

                        // With ShowEvery3Hours alone, only 3, 6, 9 and 12 pass this test.
                        if ((hour % 3 == 0) || ShowAllHours)
                        {
                            string hourText = hour.ToString();

                            Font _actualfont;
                            // The scaled font size is Width/15 in integer division, and at least 1
                            // on a widget narrower than 15, since the Font constructor rejects 0.
                            if (_ScaleFont)
                                _actualfont = new Font(_font.FontFamily, Math.Max(1, Width/15), _font.Style);
                            else
                                _actualfont = _font;

                            SizeF d = g.MeasureString(hourText, _actualfont);

                            // The measured text size centres the label on a point x/1.8 and
                            // y/1.805 from the centre, which is then shifted one pixel right and
                            // one pixel up.
                            int _locationx = (int)((CenterX +
                                (float)(x / 1.8) * Math.Sin(n * 6 * pi / 180)) - (d.Width / 2.0)) + 1;
                            int _locationy = (int)((CenterY -
                                (float)(y / 1.805) * Math.Cos(n * 6 * pi / 180)) - (d.Height / 2.0)) - 1;

                            // A failed DrawString is written to the console, and the remaining
                            // labels are still drawn.
                            Brush _brush = new SolidBrush(clock);
                            try
                            {
                                g.DrawString(hourText, _actualfont, _brush,
                                          _locationx,
                                          _locationy);
                            }
                            catch (Exception exc)
                            {
                                Console.WriteLine(exc);
                            }
                            _brush.Dispose();
                            // Only the per-label scaled font is disposed; _font stays owned by the
                            // widget.
                            if (_ScaleFont)
                                _actualfont.Dispose();
                        }
                    }
                }
            }
            p.Dispose();
            p_background.Dispose();
            g.Dispose();
        }
    }
}
