/*
 * Draws a filled bar on the widget canvas whose length is the normalized value from
 * AbstractNumericWidget, in one of six directions. Border, Invert and Style each mark the widget
 * dirty when set. Render first refreshes the values, clears the canvas to the background colour
 * and draws an optional one-pixel border, then fills the bar over it, so the fill covers the
 * border where they overlap.
 */
using LcdStudio.CoreInterfaces;
using System.Drawing;
using LcdStudio.Base;
using System.Drawing.Design;

namespace CoreWidgets
{
    [LcdStudioWidgetEditor(typeof(BarPanel))]
    public class BarRenderer : AbstractNumericWidget 
    {
        private bool _Border = false;
        private BarStyle _Style = BarStyle.BottomToTop;
        private bool _Invert = false;

        public bool Border
        {
            get { return _Border; }
            set
            {
                _Border = value;
                base.SetDirty(); 
            }
        }

        public bool Invert
        {
            get { return _Invert; }
            set
            {
                _Invert = value;
                base.SetDirty(); 
            }
        }

        public BarStyle Style
        {
            get { return _Style; }
            set
            {
                _Style = value;
                base.SetDirty(); 
            }
        }

        public BarRenderer()
            : base()
        {
        }

        public override void Render()
        {
            CalcValues();

            // With no data item bound, the bar is drawn half full.
            if (DataItem == "None")
                _normalizedValue = 0.5;

            double length;

            Graphics g = Graphics.FromImage(_Canvas);


            Brush b;
            if (_Invert)
            {
                // Invert swaps the on and off colours; this branch also sets SourceCopy
                // compositing so the fill replaces canvas pixels instead of blending with them.
                b = new SolidBrush(_Invert ? CoreSettings.ColorOff : CoreSettings.ColorOn);
                g.Clear(_Invert ? CoreSettings.ColorOn :  CoreSettings.ColorOff);
                g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
            }
            else
            {
                b = new SolidBrush(_Invert ? CoreSettings.ColorOff : CoreSettings.ColorOn);
                g.Clear(_Invert ? CoreSettings.ColorOn : CoreSettings.ColorOff); 
            }

            // The border is drawn in the fill's colour, so with Invert set it stands out from the
            // background.
            if (_Border)
            {
                Pen p = new Pen(_Invert ? CoreSettings.ColorOff : CoreSettings.ColorOn);
                // Width - 1 and Height - 1 keep the outline's right and bottom edges inside the
                // canvas.
                g.DrawRectangle(p, 0,0,Width  -1, Height -1);
                p.Dispose();
            }

            switch (_Style)
            {
                case BarStyle.BottomToTop:
                    // With Height 40 and a value of 0.25, length is 10 and the fill starts at y =
                    // 30; its height of Height runs past the canvas bottom and is clipped.
                    length = Height * _normalizedValue;
                    g.FillRectangle(b, 0, Height - (int)length, Width, Height);
                    break;
                case BarStyle.TopToBottom:
                    length = Height * _normalizedValue;
                    g.FillRectangle(b, 0, 0, Width, (int)length);
                    break;
                case BarStyle.LeftToRight:
                    length = Width * _normalizedValue;
                    g.FillRectangle(b, 0, 0, (int)length, Height);
                    break;
                case BarStyle.RightToLeft:
                    length = Width * _normalizedValue;
                    g.FillRectangle(b, Width - (int)length, 0, Width, Height);
                    break;
                case BarStyle.CenterLeftRight:
                    // Half the length goes on each side of the centre: Width 100 and a value of
                    // 0.5 give length 25, filling x 25 to 75.
                    length = Width * _normalizedValue / 2;
                    g.FillRectangle(b, (int)(Width / 2 - length), 0, (int)(length * 2), Height);
                    break;
                case BarStyle.CenterUpDown:
                    length = Height * _normalizedValue / 2;
                    g.FillRectangle(b, 0, (int)(Height / 2 - length), Width, (int)(length * 2));
                    break;
            }
            b.Dispose();
            g.Dispose();
        }
    }
}
