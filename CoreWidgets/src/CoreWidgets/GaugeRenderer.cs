/*
 * Draws a numeric value as a needle gauge in one of two styles, chosen by RenderType. Type1 is a
 * half dial pivoting at the bottom centre of the widget. Type2 is a round dial with a diamond
 * needle whose start angle, sweep, tick spacing, length and thickness come from the Type2
 * properties. Both call CalcValues and then turn _normalizedValue into a needle angle. Render
 * creates the Graphics from the canvas and hands it to the chosen style.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using LcdStudio.Base;
using LcdStudio.CoreInterfaces;
using System.ComponentModel;

namespace CoreWidgets
{
    /// <summary>
    /// Used to render gauges.
    /// </summary>
    public class GaugeRenderer : AbstractNumericWidget
    {
        private bool _DrawTicks = true;
        private RenderType _RenderType;
        /// <summary>
        /// Sweep of the Type2 needle in degrees between a normalized value of 0 and 1; the default
        /// is a full turn.
        /// </summary>
        private int _Type2Radius = 360;
        private double _Type2NeedleLength = 1.0;
        private int _TicksEvery = 10;
        /// <summary>
        /// Angle in degrees, clockwise from twelve o'clock, at which the Type2 needle sits for a
        /// normalized value of 0.
        /// </summary>
        private int _Type2Start;
        private float _Thickness = 1;

        public GaugeRenderer()
        {

        }

        [CategoryAttribute("Type2")]
        public float Thickness
        {
            get { return _Thickness; }
            set { _Thickness = value; }
        }
        

        [CategoryAttribute("Type2")]
        public double NeedleLength
        {
            get { return _Type2NeedleLength; }
            set { _Type2NeedleLength = value; }
        }
        
        [CategoryAttribute("Type2")]
        public int Radius
        {
            get { return _Type2Radius; }
            set { _Type2Radius = value; }
        }

        [CategoryAttribute("Type2")]
        public int Start
        {
            get { return _Type2Start; }
            set { _Type2Start = value; }
        }
        
        [CategoryAttribute("Type2")]
        public int TicksEvery
        {
            get { return _TicksEvery; }
            set { _TicksEvery = value; }
        }
        
        public RenderType RenderType
        {
            get { return _RenderType; }
            set { _RenderType = value; }
        }
        
        public bool DrawTicks
        {
            get { return _DrawTicks; }
            set { _DrawTicks = value; }
        }

        /// <summary>
        /// Disposes the Graphics it is given before returning, so the caller must not draw with it
        /// afterwards.
        /// </summary>
        public void RenderType1(Graphics g)
        {
            g.Clear(CoreSettings.ColorOff);

            Rectangle _rect = rect;

            double _inner_y = _rect.Height * 0.8;
            double _inner_y_needle = _rect.Height * 0.75;
            // Half the width is taken with integer division before scaling; a width of 101 gives
            // 50 × 0.7 = 35.
            double _inner_x = ((_rect.Width) / 2) * 0.7;
            double _inner_x_needle = ((_rect.Width) / 2) * 0.65;
            double _outer_y = _rect.Height * 0.9;
            double _outer_x = ((_rect.Width) / 2) * 0.8;

            int centerx = (_rect.Width) / 2;
            // The pivot is the bottom centre, so angles between -180 and 0, whose sine is
            // negative, point up into the widget.
            int centery = _rect.Height;

            Pen p = new Pen(CoreSettings.ColorOn);

            if (_DrawTicks)
            {
                // i from 2 to 16 gives 15 ticks from -160 to -20 degrees in 10-degree steps.
                for (int i = 2; i < 17; i++)
                {
                    int degree = -180 + (i * 10);
                    
                    int _inner_x_pos = (int)(centerx + _inner_x * Math.Cos(Math.PI / 180 * degree));
                    int _inner_x_pos_needle = (int)(centerx + _inner_x_needle * Math.Cos(Math.PI / 180 * degree));
               
                    int _inner_y_pos = (int)(centery + _inner_y * Math.Sin(Math.PI / 180 * degree));
                    int _inner_y_pos_needle = (int)(centery + _inner_y_needle * Math.Sin(Math.PI / 180 * degree));
            
                    g.DrawLine(p, _inner_x_pos, _inner_y_pos, _inner_x_pos_needle, _inner_y_pos_needle);
                }
            }

            // draw needle
            CalcValues();
            // A normalized value of 0 points at -160 degrees (lower left), 0.5 at -90 (straight
            // up) and 1 at -20 (lower right). The needle reaches 0.8 of the half-width sideways
            // and 0.9 of the height upward, so its tip traces an ellipse.
            double _deg = (-160 + (_normalizedValue * 140));
            int _pos_x = (int)(centerx + _outer_x * Math.Cos(Math.PI / 180 * _deg));
            int _pos_y = (int)(centery + _outer_y * Math.Sin(Math.PI / 180 * _deg));

            g.DrawLine(p, centerx, centery, _pos_x, _pos_y);
            p.Dispose();
            g.Dispose();
            return;
        }

        /// <summary>
        /// This draws the same diamond needle as the clock hands, with angles running clockwise
        /// from twelve o'clock.
        /// </summary>
        private void DrawPolygon(float fCenterX, 
            float fCenterY, 
            float fThickness, 
            float fLength, Color color, 
            float fRadians, 
            Graphics g)
        {
            double pi = System.Math.PI;
            PointF side1 = new PointF((float)(fCenterX + fThickness * 2.0 * System.Math.Sin(fRadians + pi / 2.0)), (float)(fCenterY - fThickness * 2.0 * System.Math.Cos(fRadians + pi / 2.0)));
            PointF side2 = new PointF((float)(fCenterX + fThickness * 2.0 * System.Math.Sin(fRadians - pi / 2.0)), (float)(fCenterY - fThickness * 2.0 * System.Math.Cos(fRadians - pi / 2.0)));
            PointF tip = new PointF((float)(fCenterX + fLength * System.Math.Sin(fRadians)), (float)(fCenterY - fLength * System.Math.Cos(fRadians)));
            PointF tail = new PointF((float)(fCenterX - fThickness * 4.0 * System.Math.Sin(fRadians)), (float)(fCenterY + fThickness * 4.0 * System.Math.Cos(fRadians)));
            PointF[] ptsTriangle = new PointF[] { side1, tail, side2, tip };
            using (SolidBrush brush = new SolidBrush(color)) g.FillPolygon(brush, ptsTriangle);
        }

        /// <summary>
        /// This leaves the Graphics open; Render disposes it.
        /// </summary>
        private void RenderType2(Graphics g)
        {
            g.Clear(CoreSettings.ColorOff);

            Color needle = CoreSettings.ColorOn;
            Pen p = new Pen(needle);
            int CenterX, CenterY;
            float pi;
            Rectangle _rect = rect;
            CenterX = _rect.Width/2;
            CenterY = _rect.Height/2;
            pi = (float)System.Math.PI;
            float needleLength = (float)(Height / 2.1F * _Type2NeedleLength);

            CalcValues();
            // The needle turns counter-clockwise as the value grows. With Start 0 and Radius 360,
            // a normalized value of 0.25 gives -90 degrees, pointing at nine o'clock.
            double _Theta = (_normalizedValue * (_Type2Radius * -1)) + _Type2Start;
            double angle = (_Theta) * pi / 180;
            float needleThickness = Height / 100F * _Thickness;

            if (_DrawTicks)
            {
                int _from = _Type2Start;
                // Ticks cover the same span as the needle. The bounds are swapped so the loop
                // always counts upward; Start 0 and Radius 360 give -360 to 0.
                int _till = _Type2Start - _Type2Radius;

                if (_till < _from)
                {
                    int _tmp_from = _from;
                    _from = _till;
                    _till = _tmp_from;

                }
                for (int i = _from; i <= _till ; i++)
                {
                    double x = Width * .7; // radius multiplier, wide oval
                    double y = Height * .7; // radius multiplier, tall oval
                    // A tick is drawn at each whole degree divisible by TicksEvery. The remainder
                    // is zero for negative multiples too, and a TicksEvery of 0 throws.
                    if ((i % _TicksEvery) == 0)
                        g.DrawLine(p,
                            (float)(CenterX + (x / 1.5) * Math.Sin(i * pi / 180)),
                            (float)(CenterY - (y / 1.5) * Math.Cos(i * pi / 180)),
                            (float)(CenterX + (x / 1.65) * Math.Sin(i * pi / 180)),
                            (float)(CenterY - (y / 1.65) * Math.Cos(i * pi / 180)));
                
                }
            }

            DrawPolygon(CenterX, CenterY, needleThickness, needleLength,
              needle, (float)angle, g);
            p.Dispose();
        }

        public override void Render()
        {
            Graphics g = Graphics.FromImage(_Canvas);
            // A RenderType matching neither case leaves the canvas unchanged.
            switch (_RenderType)
            {
                case RenderType.Type1:
                    RenderType1(g);
                    break;
                case RenderType.Type2:
                    RenderType2(g);
                    break;
            }
            // Type1 has already disposed it; a second Dispose does nothing.
            g.Dispose();
        }
    }
}
