/*
 * A widget draws one text string onto its canvas bitmap with GDI+ each time Render is called:
 * static, scrolling horizontally or vertically, or moving back and forth. It can also blink and
 * draw inverted. BaseString supplies the text: the literal Text, or, when a data key is set, the
 * bound item's value passed through Format and optionally divided. Scroll positions come from the
 * time elapsed since _ScrollStart divided by ScrollSpeed, so the modes keep no per-frame position;
 * only the matrix reveal keeps step state. UIListBox, FormatTypeEditor and TextTypeEditor give the
 * property grid drop-downs for Format and Text.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Text;
using System.Xml.Serialization;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using LcdStudio.Core;
using LcdStudio.Core.InternalPlugins;
using LcdStudio.Core.Data;
using LcdStudio.Core.Designer;
using LcdStudio.Base;
using LcdStudio.CoreInterfaces;
using CorePlugins.Gui;
using LcdStudio.Core.Services;

namespace CoreWidgets
{
    /// <summary>
    /// Widget that renders static, blinking or scrolling text.
    /// </summary>
    [LcdStudioWidgetEditor(typeof(TTFPanel))]
    public class TtfRenderer : AbstractWidget
    {
		
        /// <summary>
        /// Number of random characters BaseMatrixString shows in the next position before it
        /// reveals the real character there.
        /// </summary>
        int maxrandomchars = 5;
        Random rndchar = new Random();
		/// <summary>
		/// Blink half-period in milliseconds; Render blinks only when this is above 0.
		/// </summary>
		int _Blink = 0;
		bool _autoSize = false;
        string _Text = "My Text";
        string _Format = "{0}";
        /// <summary>
        /// Set while DoAutoSize replaces rect, so a nested call made during that assignment does
        /// not resize again.
        /// </summary>
        bool _sizing = false;
       
        HorizontalAlignment _HAlignment=HorizontalAlignment.Left;
        VerticalAlignment _VAlignment=VerticalAlignment.Top;
        /// <summary>
        /// Replaced in the constructor by the shared _LastFont.
        /// </summary>
        Font _font = new Font("Arial", 8);


	    /// <summary>
	    /// The amount of time the scrolling will wait to begin a cycle (in milliseconds)
	    /// </summary>
	    int _Hold =1500;


        /// <summary>
        /// Auto sends Render to Render_PingPong.
        /// </summary>
        ScrollDirection _ScrollDirection = ScrollDirection.Auto;


        /// <summary>
        /// Pixels the text moves per scroll step in Render_Horizontal; Render_Matrix also uses it
        /// to compute an offset.
        /// </summary>
        [Category("Horizontal Scroll")]
        public int ScrollDistance
        {
            get { return _ScrollDistance; }
            set { _ScrollDistance = value; }
        }

        /// <summary>
        /// When non-zero, BaseString parses the data value as a double and divides it before
        /// formatting; 0 means the value is formatted without division.
        /// </summary>
        double _divide = 0;

        [Editor(typeof(DividerEditor), typeof(UITypeEditor))]
        [Category("Format")]
        public double divide
        {
            get
            {
                return _divide;
            }
            set
            {
                _divide = value;
            }
        }

        LcdDataItem _IndexItem;
        string _IndexKey;
        
        [Browsable(false)]
        public string IndexKey
        {
            get
            {
                if (_IndexItem != null)
                    return _IndexItem.Key;
                return "";
            }
            set
            {
                IDataService _DataService = (IDataService)ServiceManager.GetService(typeof(IDataService));
                if (_DataService != null)
                    _IndexItem = _DataService.GetItem(value);
            }
        }

        /// <summary>
        /// Not written to XML; IndexKey carries it. Render_static reads its Int32 value as the
        /// 1-based line to show first.
        /// </summary>
        [XmlIgnore]
        [Editor(typeof(LcdDataItemEditor), typeof(UITypeEditor))]
        public LcdDataItem IndexItem
        {
            get
            {
                return _IndexItem;
            }
            set
            {
                _IndexItem = value;
            }
        }

        /// <summary>
        /// Composite format string applied to the data value in BaseString, with the value as
        /// argument {0}; FormatTypeEditor offers presets.
        /// </summary>
        [Category("Format")]
        [Editor(typeof(FormatTypeEditor), typeof(UITypeEditor))]
        public string Format
        {
            get
            {
                return _Format;
            }
            set
            {
                _Format = value;
            }
        }

        [Category("Alignment")]
        public HorizontalAlignment Horizontal_Alignment
        {
            get
            {
                return _HAlignment;
            }
            set
            {
                this._HAlignment = value;
                base.SetDirty();
            }
        }

        [Category("Alignment")]
        public VerticalAlignment Vertical_Alignment
        {
            get
            {
                return _VAlignment;
            }
            set
            {
                this._VAlignment = value;
                base.SetDirty();
            }
        }

        /// <summary>
        /// When true, Render and Render_static resize rect to the measured text plus 4 pixels on
        /// each axis.
        /// </summary>
        public bool AutoSize
        {
            get
            {
                return _autoSize;
            }
            set
            {
                this._autoSize = value;
                base.SetDirty();
            }
        }

        // just for serialization
        [Browsable(false)]
        public string XmlFont
        {
            // The Font property is XmlIgnore, so the font reaches XML only as this Base64 string;
            // the setter decodes it and casts the result back to Font.
            get { return Base64Encoder.Encode(_font); }
            set 
            { 
                _font = (Font)Base64Encoder.Decode(value);
                base.SetDirty();
            }
        }
        
        [XmlIgnore()]
        public Font Font
        {
            get { return _font; }
            // The setter also updates the static _LastFont, so the next TtfRenderer created starts
            // with this font.
            set
            {
                _font = value;
                _LastFont = value;
                base.SetDirty();
            }
        }

        [Editor(typeof(TextTypeEditor), typeof(UITypeEditor))]
		public string Text 
		{
			get { return _Text; }
			// While a data item is bound, the value passed in is ignored and the item's key is
			// stored instead; BaseString reads the bound item rather than _Text in that case.
			set 
			{
				if (Data == null)
					_Text = value;
				else
					_Text = Data.Key;
				base.SetDirty();
			}
		}
        /// <summary>
        /// Milliseconds per on or off phase; see Render.
        /// </summary>
        public int Blink
        {
            get { return _Blink; }
            set { _Blink = value; }
        }

        /// <summary>
        /// Maps a Windows Forms horizontal alignment to the StringFormat alignment used with
        /// DrawString; any unlisted value falls back to Near (left).
        /// </summary>
        private StringAlignment H2s(HorizontalAlignment input)
        {
            switch (input)
            {
                case HorizontalAlignment.Left:
                    return StringAlignment.Near;
                case HorizontalAlignment.Center:
                    return StringAlignment.Center;
                case HorizontalAlignment.Right:
                    return StringAlignment.Far;
                default:
                    return StringAlignment.Near;
            }
        }
        /// <summary>
        /// Vertical counterpart of H2s, used as the LineAlignment in the horizontal and matrix
        /// modes; any unlisted value falls back to Near (top).
        /// </summary>
        private StringAlignment v2s(VerticalAlignment input)
        {
            switch (input)
            {
                case VerticalAlignment.Top:
                    return StringAlignment.Near;
                case VerticalAlignment.Center:
                    return StringAlignment.Center;
                case VerticalAlignment.Bottom:
                    return StringAlignment.Far;
                default:
                    return StringAlignment.Near;
            }
        }
		/// <summary>
		/// Fits rect to the text once the widget is dropped. It measures BaseString, using 64x12
		/// when the measure is empty. If the text would pass the display's bottom, the height is
		/// cut to the rows left, AutoSize is turned off and the text is bottom-aligned. Example: on
		/// a 128x64 display at (10,56), text 40x12 gives height 64-56=8; 10+40 fits, so rect
		/// becomes (10,56,45,8).
		/// </summary>
		public override bool AfterDrop()
		{
			string sh = this.BaseString;
			Graphics g = Graphics.FromImage(_Canvas);
			Size size  = g.MeasureString(sh, this._font).ToSize();
			g.Dispose();
			if (size == Size.Empty)
				size = new Size(64,12);
			IDisplayManager manager = (IDisplayManager)ServiceManager.GetService(typeof(IDisplayManager));
			AbstractGraphicDisplay display = manager.GetDisplay().Display as AbstractGraphicDisplay;
			if (rect.Top + size.Height > display.Height)
			{
				int _height= display.Height - rect.Top;
				size.Height = _height;
				_autoSize = false;
                rect = new Rectangle(rect.Left, rect.Top, size.Width + 5, _height);
				this._VAlignment = VerticalAlignment.Bottom;
			}
			// The width is clipped at the display's right edge; otherwise it is the text width
			// plus 5 pixels. The height here is the possibly cut height from the step above.
			if (rect.Left + size.Width > display.Width)
                rect = new Rectangle(rect.Left, rect.Top, display.Width - rect.Left, size.Height);
			else
                rect = new Rectangle(rect.Left, rect.Top, size.Width + 5, size.Height);
			return true;
		}
		/// <summary>
		/// Accepts any data item.
		/// </summary>
		public override bool AcceptsData(LcdStudio.CoreInterfaces.LcdDataItem i)
		{
			return true;
		}
		/// <summary>
		/// Marks the widget dirty before handing the item to the base class, whose result is
		/// returned.
		/// </summary>
		public override bool SetData(LcdStudio.CoreInterfaces.LcdDataItem i)
		{
			base.SetDirty();
			return base.SetData (i);
		}
		/// <summary>
		/// Replaces rect with the measured text size plus 4 pixels each way. The measure comes from
		/// the Graphics of the current canvas, before any new canvas exists.
		/// </summary>
		private void DoAutoSize(Graphics g, string t)
		{
			if (this._sizing == false)
			{
				this._sizing = true;
				Size strsize = g.MeasureString(t, this._font).ToSize();
                rect = new Rectangle(rect.X, rect.Y, strsize.Width + 4, strsize.Height + 4);
				this._sizing = false;
			}
		}

        // Temp text used for dynamic strings which are better visualized with non changing text in the designer.
        [Browsable(false)]
        private string BaseString
        {
            // With no DataKey, the literal text is returned. Otherwise the item is looked up again
            // on every call and stored in Data. So Data reflects the latest lookup, and a key with
            // no item falls back to _Text.
            get
            {
                if (DataKey == null)
                    return _Text;
                else
                {
                    string ReturnText = "";

                    try //to access as a data item
                    {
                        IDataService d = (IDataService)ServiceManager.GetService(typeof(IDataService));
                        Data = d.GetItem(DataKey);

                        if (Data == null)
                            return _Text;

                        else
                        {
                            // Non-string values are passed through double.TryParse so numeric
                            // formats work for any numeric type. For example, an int 7 with
                            // "{0:00.0}" becomes "07.0", using the current culture's separator.
                            // Values that do not parse are formatted unchanged.
                            if (_divide == 0)
                            {
                                if (Data.Value.GetType() != typeof(string))
                                {
                                    double temp;
                                    if (double.TryParse(Data.Value.ToString(), out temp))
                                        ReturnText = String.Format(_Format, temp);
                                    else
                                        ReturnText = String.Format(_Format, Data.Value);
                                }
                                else
                                    ReturnText = String.Format(_Format, Data.Value);
                            }
                            else
                            {
                                // Example: value "1500", divide 1000, format "{0:00.0}" gives 1.5
                                // and then "01.5". A value that does not parse, or a bad format
                                // string, lands in the catch below.
                                double t = double.Parse(Data.Value.ToString());
                                ReturnText = String.Format(_Format, t / _divide);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // Any failure in lookup or formatting falls back to the raw value's
                        // ToString, or "" when the value is null.
                        if (Data.Value != null)
                            ReturnText = Data.Value.ToString();
                        else
                            ReturnText = "";
                    }

                    return ReturnText;
                }
            }
        }

        /// <summary>
        /// Matrix reveal state: the text being revealed, random characters shown at the current
        /// position, and count of characters already revealed. It resets whenever BaseString
        /// changes.
        /// </summary>
        string LastMatrixString = "";
        int CurRnd = 0;
        int CurChar = 0;

        /// <summary>
        /// Each read advances the reveal by one step. Trace "Hi" with five random characters per
        /// position: reads 1–5 give one random character; read 6 gives "H"; reads 7–11 give "H"
        /// plus a random character; read 12 gives "Hi"; later reads return "Hi" whole.
        /// </summary>
        private string BaseMatrixString
        {
            get
            {
                string s = BaseString;
                
                if (s != LastMatrixString)
                {
                    CurChar = 0;
                    CurRnd = 0;
                    LastMatrixString = s;
                }
                
                // no changes, send completed string
                if (CurChar >= s.Length)
                    return s;
                
                string outstring = "";

                // append match characters 
                if (CurChar > 0)
                outstring += s.Substring(0,CurChar);
                
                if (CurRnd < maxrandomchars)
                {
                    byte[] b = new byte[1];
                    // Picks an ASCII code from 96 to 119, the upper bound being exclusive.
                    b[0]=(byte)rndchar.Next(96, 120);
                    outstring += Encoding.ASCII.GetString(b);
                    CurRnd++;
                }
                else
                {
                    CurRnd=0;
                    outstring += s.Substring(CurChar, 1);
                    CurChar++;
                }
                                                
                return outstring;
            }
        }

        /// <summary>
        /// When true, the background is filled with ColorOn and the text drawn in ColorOff;
        /// SourceCopy makes drawn pixels replace the background instead of blending with it.
        /// </summary>
        bool _Invert=false;

        public bool Invert
        {
            get
            {
                return _Invert;
            }
            set
            {
                _Invert = value;
                base.SetDirty();
            }
        }
        /// <summary>
        /// Draws the whole text once. It clears the canvas, sets horizontal alignment, then handles
        /// empty text and line rotation. Last it either auto-sizes or computes a vertical offset.
        /// Pen, brush, StringFormat and Graphics are disposed in the finally block on every path,
        /// including the early return.
        /// </summary>
        private void Render_static()
        {
            Graphics gfx = null;
            Pen p = new Pen(CoreSettings.ColorOn);
            SolidBrush b = new SolidBrush(CoreSettings.ColorOn);
            StringFormat sf = new StringFormat();
            try
            {
                gfx = Graphics.FromImage(_Canvas);
                Rectangle r = new Rectangle(0, 0, rect.Width - 1, rect.Height - 1);
                if (_Invert)
                {
                    b.Color = CoreSettings.ColorOff;
                    p.Color = CoreSettings.ColorOff;
                    gfx.Clear(CoreSettings.ColorOn);
                    gfx.CompositingMode = CompositingMode.SourceCopy;
                }
                else
                {
                    b.Color = CoreSettings.ColorOn;
                    gfx.Clear(CoreSettings.ColorOff);
                }
                sf.Alignment = H2s(_HAlignment);
                
                

                gfx.SmoothingMode = SmoothingMode.None;
                gfx.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
                string str = BaseString;

                // For empty text, the widget outline is drawn only when DataKey is the empty
                // string; a null key draws nothing.
                if (str.Length == 0)
                {
                    if (DataKey == "")
                        gfx.DrawRectangle(p, r);
                    return;
                }

                // Rotates lines so the indexed one comes first and earlier lines follow. Example:
                // "a\nb\nc" with index 2 gives i=1 and "b\nc\na\n". Indexes below 1 clamp to the
                // first line. A value that is not a boxed Int32 throws before str changes, so the
                // text stays unrotated.
                if (_IndexItem != null)
                {
                    try
                    {
                        Int32 i = (Int32)_IndexItem.Value - 1;   // index value starts at 1
                        if (i < 0)
                            i = 0;
                        string[] Lines = str.Split("\n".ToCharArray());
                        str = "";
                        for (int j = i; j < Lines.Length; j++)
                            str += Lines[j] + "\n";

                        for (int j = 0; j < i; j++)
                            str += Lines[j] + "\n";
                    }
                    catch { }

                }
                if (this._autoSize)
                {
                    // A new size replaces the canvas gfx draws on (and, in design mode, renders
                    // the new one), so the text is drawn only while the canvas is the same.
                    Bitmap canvas = _Canvas;
                    this.DoAutoSize(gfx, str);
                    if (canvas == _Canvas)
                        gfx.DrawString(str, _font, b, r, sf);
                }
                else
                {
                    try
                    {
                        // Measures with the widget width as wrap width. Bottom offset is rect
                        // height minus text height: rect 32, text 12 gives 20. Center is 32/2 -
                        // 12/2 = 10. Text taller than rect gets a negative offset, so with Bottom
                        // its top lines are cut.
                        Size size = gfx.MeasureString(str, this._font, this.Width, sf).ToSize();
                        Int32 vo;
                        switch (_VAlignment)
                        {
                            case VerticalAlignment.Bottom:
                                vo = -size.Height + rect.Height;
                                break;
                            case VerticalAlignment.Top:
                                vo = 0;
                                break;
                            case VerticalAlignment.Center:
                                vo = -size.Height / 2 + rect.Height / 2;
                                break;
                            default:
                                vo = 0;
                                break;
                        }
                        Rectangle o = new Rectangle(0, vo, this.Width, size.Height);
                        gfx.DrawString(str, _font, b, o, sf);
                    }
                    catch
                    {
                        Console.WriteLine("fock");
                    }
                }
            }
            finally
            {
                if (gfx != null)
                    gfx.Dispose();
                p.Dispose();
                b.Dispose();
                sf.Dispose();
            }
        }

        /// <summary>
        /// Placed between repeated copies, and in place of line breaks, in the horizontal and
        /// ping-pong modes.
        /// </summary>
        string _Spacer = " * ";

        public string Spacer
        {
            get
            {
                return _Spacer;
            }
            set
            {
                _Spacer = value;
            }
        }
  
        /// <summary>
        /// Appends the spacer and another copy until the measured width plus _x reaches rect width.
        /// Empty text is returned as is.
        /// </summary>
        public string BuildString(Graphics g, Int32 _x)
        {
            string str = BaseString;
            if (str == "")
                return str;
            string outstring = str;
            Size size;
            size = g.MeasureString(outstring, this._font).ToSize();
            Size size2 = size;

            while (_x + size.Width < rect.Width)
            {
                outstring += _Spacer + str;
                size = g.MeasureString(outstring, this._font).ToSize();

                // size2 keeps the width of one copy and is never updated. The loop therefore ends
                // when appending adds no measured width, as with text that measures zero wide.
                if (size.Width == size2.Width)
                {
                    return outstring;
                }
            }
            return outstring;
        }
        /// <summary>
        /// Ensures a trailing line break, then wraps _y to the height of one copy plus one more
        /// line: with height 26, _y 60 becomes 8. It then stacks copies until they cover rect
        /// height; the wrapped _y goes back through ref.
        /// </summary>
        public string BuildStringVert(Graphics g, ref Int32 _y)
        {
            string str = BaseString;
            if (str == "")
                return str;
            if (str.IndexOf("\n") == -1)
                str += "\n";
            string outstring = str;
            Size size;
            size = g.MeasureString(outstring, this._font).ToSize();
            Size size2 = g.MeasureString(outstring + "\n", this._font).ToSize();
            _y = _y % size2.Height;

            while (_y + size.Height < rect.Height)
            {
                outstring += "\n" + str;
                size = g.MeasureString(outstring, this._font).ToSize();
            }
            return outstring;
        }

        /// <summary>
        /// Scrolls the text left as one endless line. x counts scroll steps, elapsed ms divided by
        /// ScrollSpeed with a floor of 1. offset is -(x*distance mod width). Example: 200-px text,
        /// speed 100, distance 1, 25,000 ms gives x=250 and offset -50; that one copy already
        /// reaches past a 128-px widget.
        /// </summary>
        private void Render_Horizontal()
        {

            Graphics gfx;
            gfx = Graphics.FromImage(_Canvas);


            Rectangle r = new Rectangle(0, 0, rect.Width - 1, rect.Height - 1);
            Pen p = new Pen(CoreSettings.ColorOn);
            SolidBrush b = new SolidBrush(CoreSettings.ColorOn);
            StringFormat sf = new StringFormat();
            try
            {
                if (_Invert)
                {
                    b.Color = CoreSettings.ColorOff;
                    p.Color = CoreSettings.ColorOff;
                    gfx.Clear(CoreSettings.ColorOn);
                    gfx.CompositingMode = CompositingMode.SourceCopy;
                }
                else
                {
                    b.Color = CoreSettings.ColorOn;
                    gfx.Clear(CoreSettings.ColorOff);
                }

 
                gfx.SmoothingMode = SmoothingMode.None;
                gfx.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
                // Appending " \n " and then turning every line break into the spacer yields one
                // line ending in a gap, which separates the wrap-around copies.
                string str = BaseString + " \n ";
                str = str.Replace("\n", _Spacer);
       
                if (str == "")
                    return;

                sf.LineAlignment = v2s(_VAlignment);
                Size size = gfx.MeasureString(str, this._font).ToSize();

                if (size.Width == 0)
                    return;
                int x = (int)DateTime.Now.Subtract(_ScrollStart).TotalMilliseconds / (int)Math.Max(_ScrollSpeed, 1);
                int offset = -((x * _ScrollDistance) % size.Width);// position

                while (offset < this.Width)
                {
                    // The layout rectangle is twenty widget widths wide, so DrawString does not
                    // wrap the line at the widget's width.
                    RectangleF r2 = new RectangleF(offset, 0, this.Width * 20, this.Height);
                    gfx.DrawString(str, this._font, b, r2, sf);
                    offset += size.Width;
                }
            }
            finally
            {
                gfx.Dispose();
                p.Dispose();
                b.Dispose();
                sf.Dispose();
            }
        }

        /// <summary>
        /// Draws the current step of the matrix reveal once at the origin, with the configured
        /// vertical line alignment. Each call advances the reveal through BaseMatrixString.
        /// </summary>
        private void Render_Matrix()
        {

            Graphics gfx;
            gfx = Graphics.FromImage(_Canvas);


            Rectangle r = new Rectangle(0, 0, rect.Width - 1, rect.Height - 1);
            Pen p = new Pen(CoreSettings.ColorOn);
            Brush b = new SolidBrush(CoreSettings.ColorOn);
            if (_Invert)
            {
                b = new SolidBrush(CoreSettings.ColorOff);
                p = new Pen(CoreSettings.ColorOff);
                gfx.Clear(CoreSettings.ColorOn);
                gfx.CompositingMode = CompositingMode.SourceCopy;
            }
            else
            {
                b = new SolidBrush(CoreSettings.ColorOn);
                gfx.Clear(CoreSettings.ColorOff);
            }

            gfx.SmoothingMode = SmoothingMode.None;
            gfx.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
            string str = BaseMatrixString + " \n ";
       
            if (str == "")
                return;

            StringFormat sf = new StringFormat();
            sf.LineAlignment = v2s(_VAlignment);
            Size size = gfx.MeasureString(str, this._font).ToSize();

            if (size.Width == 0)
                return;
            int x = (int)DateTime.Now.Subtract(_ScrollStart).TotalMilliseconds / (int)_ScrollSpeed;
            int offset = -((x * _ScrollDistance) % size.Width);// position

            RectangleF r2 = new RectangleF(0, 0, this.Width, this.Height);
            gfx.DrawString(str, this._font, b, r2, sf);
        }
        /// <summary>
        /// Scrolls the text upward. A trailing line break is forced so each copy ends with one,
        /// separating repeats. The block is measured wrapped at widget width. Example: block 36
        /// tall, 100 steps gives y = -100 % 36 = -28; copies land at -28 and 8, covering a 32-px
        /// widget.
        /// </summary>
        private void Render_Vertical()
        {

            Graphics gfx;
            gfx = Graphics.FromImage(_Canvas);
            
            Rectangle r = new Rectangle(0, 0, rect.Width - 1, rect.Height - 1);
            Pen p = new Pen(CoreSettings.ColorOn);
            SolidBrush b = new SolidBrush(CoreSettings.ColorOn);
            StringFormat sf = new StringFormat();
            try
            {

                if (_Invert)
                {
                    b.Color = CoreSettings.ColorOff;
                    p.Color = CoreSettings.ColorOff;
                    gfx.Clear(CoreSettings.ColorOn);
                    gfx.CompositingMode = CompositingMode.SourceCopy;
                }
                else
                {
                    b.Color = CoreSettings.ColorOn;
                    gfx.Clear(CoreSettings.ColorOff);
                }


                gfx.SmoothingMode = SmoothingMode.None;
                gfx.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
                sf.Alignment = H2s(_HAlignment);
                SizeF size = gfx.MeasureString("XXX", this._font);
                Size size2 = size.ToSize();

                string str = BaseString;
                if (str == "")
                    return;
                if (str.IndexOf("\n") == -1)
                    str += "\n";
                Size size3 = gfx.MeasureString(str, this._font, this.Width).ToSize();

                Int32 y = -((int)DateTime.Now.Subtract(_ScrollStart).TotalMilliseconds / (int)Math.Max(_ScrollSpeed, 1)) % size3.Height; // position
            
                while (y < this.Height)
                {
                    // The very tall layout rectangle keeps DrawString from clipping the block
                    // vertically.
                    Rectangle o = new Rectangle(0, y, this.Width, this.Height+100000);
                    gfx.DrawString(str, this._font, b, o, sf);
                    y += size3.Height;
                }
            }
            finally
            {
                gfx.Dispose();
                p.Dispose();
                b.Dispose();
                sf.Dispose();
            }
        }

	    /// <summary>
	    /// Scrolling Speed in miliseconds
        /// 0 is fasted (not recommended).
        /// 1000 is slow
        /// 100 medium
	    /// </summary>
		long _ScrollSpeed=100;
		/// <summary>
		/// the time this scrolling function was started
		/// </summary>
		DateTime _ScrollStart =DateTime.Now.Subtract(new TimeSpan(0,1,0,0));
	    /// <summary>
	    /// how many pixels to scroll each scroll interval
	    /// </summary>
		int _ScrollDistance = 1;
		
        /// <summary>
        /// Time held at each end in ping-pong mode; Render_PingPong turns it into steps by dividing
        /// by ScrollSpeed.
        /// </summary>
        [Category("Auto Scroller")]
        public int Hold
        {
            get
            {
                return _Hold;
            }
            set
            {
                _Hold = value;
            }
        }
		
        [DisplayName("Scroll Type")]
        public ScrollDirection ScrollDirection
        {
            get
            {
                return _ScrollDirection;
            }
            set
            {
                _ScrollDirection = value;
            }
        }
        /// <summary>
        /// Render_Horizontal and Render_Vertical use at least 1; Render_PingPong draws static text
        /// when this is 0.
        /// </summary>
        public long ScrollSpeed
        {
            get
            {
                return _ScrollSpeed;
            }
            set
            {
                _ScrollSpeed = value;
            }
        }

		/// <summary>
		/// Moves over-wide text left, holds, moves it back and holds again. Text that fits, or a
		/// speed of 0, is drawn by Render_static instead. Text is drawn at x with no alignment
		/// applied. The Graphics opened here is disposed in finally even on that path.
		/// </summary>
		private void Render_PingPong()
		{
			Graphics gfx;
			gfx = Graphics.FromImage(_Canvas);


			Rectangle r=new Rectangle(0,0,rect.Width-1,rect.Height-1);
			Pen p=new Pen(CoreSettings.ColorOn);
            SolidBrush b = new SolidBrush(CoreSettings.ColorOn);
            try
            {
                if (_Invert)
                {
                    b.Color = CoreSettings.ColorOff;
                    p.Color = CoreSettings.ColorOff;
                    gfx.Clear(CoreSettings.ColorOn);
                    gfx.CompositingMode = CompositingMode.SourceCopy;
                }
                else
                {
                    b.Color = CoreSettings.ColorOn;
                    gfx.Clear(CoreSettings.ColorOff);
                }
                gfx.SmoothingMode = SmoothingMode.None;
                gfx.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
				string str = BaseString;
		
				//Turn line breaks into spacers
                str = str.Replace("\n", _Spacer);
				if (str == "")
					return;

                // calculate current position of text based on time elapsed since scroll start
                // divide by speed to get number of pixels to scroll
				Size size = gfx.MeasureString(str, this._font).ToSize();
                if (size.Width == 0)
                    return;
                if (size.Width <= this.Width || _ScrollSpeed == 0)
                {
                    this.Render_static();
                    return;
                }

                // Example: 200-px text in a 128-px widget gives 72 steps of travel. Hold 1500 at
                // speed 100 gives 15 steps per hold. One cycle is 2*15 + 2*72 = 174 steps.
                int chars = size.Width - this.Width;
                int holdinterval = (int)(this._Hold/_ScrollSpeed);
                int cycle = (holdinterval * 2) + (chars * 2);
                int timeloc = (int)DateTime.Now.Subtract(_ScrollStart).TotalMilliseconds / (int)_ScrollSpeed % cycle;

                if (timeloc < holdinterval) // stay zeroed
                {
                    gfx.DrawString(str, this._font, b, 0, 0);
                    return;
                }
                // Example: timeloc 50 is past the 15-step hold, so x = -(50-15) = -35, moving one
                // pixel left per step.
                if (timeloc < chars + holdinterval)
                { // scrolling towards the end
                    timeloc = -(timeloc - holdinterval);
                    gfx.DrawString(str, this._font, b, timeloc, 0);
                    return;
                }
                // Timeloc 87 to 101 holds at x = -72, the end of the text flush with the right
                // edge.
                if (timeloc < chars + holdinterval + holdinterval)
                {  // at end
                    timeloc = -chars;
                    gfx.DrawString(str, this._font, b, timeloc, 0);
                    return;
                }
                // Return trip one pixel right per step: timeloc 120 gives -72 + (120-30-72) = -54,
                // reaching 0 at the cycle's end.
                timeloc = -chars + ((timeloc - holdinterval - holdinterval) - chars);
                gfx.DrawString(str, this._font, b, timeloc, 0);
            }
            finally
            {
                gfx.Dispose();
                p.Dispose();
                b.Dispose();
            }
		}

		/// <summary>
		/// Blink phase counts from DateTime.MinValue, so all widgets with the same period blink in
		/// step. With Blink 500, each 500 ms alternates shown and blanked. Auto-size runs before
		/// drawing, on untransformed text, and only when no IndexItem is set. The blank phase
		/// clears to the background, honouring Invert.
		/// </summary>
		public override void Render()
		{
			bool render = true;

			if (_Blink > 0)
			{
				TimeSpan t = DateTime.Now.Subtract(DateTime.MinValue);
				long x = (long)(t.TotalMilliseconds / _Blink);
				if ((x & 0x01) == 0x01)
					render = false;
			}
			Graphics gfx;

			if (_autoSize)
			{
				gfx = Graphics.FromImage(_Canvas);
                if (_IndexItem == null)
                    this.DoAutoSize(gfx, BaseString);
                gfx.Dispose();
			}
			if (render)
			{
                if (ScrollDirection == ScrollDirection.None)
                {
                    this.Render_static();
                    return;
                }

                if (ScrollDirection == ScrollDirection.Horizontal)
                {
                    this.Render_Horizontal();
                    return;
                }

                if (ScrollDirection == ScrollDirection.Vertical)
                {
					this.Render_Vertical();
                    return;
				}

                if (ScrollDirection == ScrollDirection.Auto)
                {
                    this.Render_PingPong();
                    return;
                }
            }
			else
			{
                gfx = Graphics.FromImage(_Canvas);
                if (_Invert)
                    gfx.Clear(CoreSettings.ColorOn);
                else
                    gfx.Clear(CoreSettings.ColorOff);
                gfx.Dispose();
            }
		}

        #region IWidget Members

        /// <summary>
        /// Nothing to reset.
        /// </summary>
        public override void Reset()
        {
        }
        #endregion


        /// <summary>
        /// Shared by all instances: each new TtfRenderer starts with the font last set through any
        /// instance's Font property. XmlFont's setter does not change it.
        /// </summary>
        static Font _LastFont = new Font("Arial", 8);

        public TtfRenderer()
            : base()
        {
            _font = _LastFont;
        }
    }

    /// <summary>
    /// List box shown in the Format drop-down. valid records that the user confirmed a choice, with
    /// Enter or a click. The editor can then tell a confirmed pick from a drop-down closed another
    /// way.
    /// </summary>
    public class UIListBox : ListBox
    {
        public bool valid = false;
        IWindowsFormsEditorService i;
        public UIListBox(IWindowsFormsEditorService s)
        {
            this.i = s;
        }
        /// <summary>
        /// Return sets valid and is reported as not an input key, so the list box does not consume
        /// it.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            if (keyData == Keys.Return)
            {
                valid = true;
                return false;
            }
            return base.IsInputKey(keyData);
        }
        /// <summary>
        /// Marks the pick confirmed and closes the drop-down; base.OnClick is not called, so the
        /// Click event is not raised.
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
            valid = true;
            i.CloseDropDown();
        }
    }

    /// <summary>
    /// Shows presets for Format only when the provider's type name matches the property grid's
    /// entry type. The list starts with "{0}"; DateTime values add date and time patterns, any
    /// other non-null value numeric ones. DropDownControl blocks until the list closes. The value
    /// changes only when one item is selected and confirmed.
    /// </summary>
    public class FormatTypeEditor : UITypeEditor
    {
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			if (provider != null)
			{
				IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
				if (edSvc != null)
				{
					if (provider.GetType().FullName == "System.Windows.Forms.PropertyGridInternal.PropertyDescriptorGridEntry")
					{
						AbstractWidget widget = (AbstractWidget)context.Instance;
						UIListBox Box = new UIListBox(edSvc);

						object data = null;
						IDataService localds = (IDataService)ServiceManager.GetService(typeof(IDataService));
						try
						{
							// A failed lookup is ignored, leaving data null, so only "{0}" is
							// offered.
							data = localds.GetValue(widget.DataItem).Value;
						}
						catch { }
						Box.Items.Add("{0}");
						if (data != null)
						{
							string dt = data.GetType().ToString();
							
							Console.WriteLine(dt);
							// Chosen by the value's full type name; for example "{0,7:00}" pads 5
							// to "     05", right-aligned in seven characters.
							switch (dt)
							{
								case "System.DateTime":
									Box.Items.Add("{0:M-d-yy}");
									Box.Items.Add("{0:MM-dd-yy}");
									Box.Items.Add("{0:MMM-d-yyyy}");
									Box.Items.Add("{0:MMMM-d-yyyy}");

									Box.Items.Add("{0:hh:mm tt}");
									Box.Items.Add("{0:hh:mm:ss tt}");
									Box.Items.Add("{0:HH:mm}");
                                    Box.Items.Add("{0:HH:mm:ss}");
									Box.Items.Add("{0:mm:ss}");									
									
									Box.Items.Add("{0:h:m tt}");
									Box.Items.Add("{0:h:m:s tt}");
									Box.Items.Add("{0:H:m}");
									Box.Items.Add("{0:H:m:s}");
									break;
								default:
									Box.Items.Add("{0:00}");
                                    Box.Items.Add("{0,7:00}");
									Box.Items.Add("{0:00.00}");
									Box.Items.Add("{0:00.0}");
									
									break;
							}
						}
						Box.BorderStyle = BorderStyle.None;
						edSvc.DropDownControl(Box);
						if (Box.SelectedIndices.Count == 1 && Box.valid)
						{
							value = Box.SelectedItem.ToString();
						}
						edSvc.CloseDropDown();
					}

				}
			}
			return value;
		}

		/// <summary>
		/// Opens as a drop-down beneath the property.
		/// </summary>
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
            return UITypeEditorEditStyle.DropDown;
		}

	}

    /// <summary>
    /// Edits Text in a 250x80 multiline box that scrolls instead of wrapping, shown as a drop-down.
    /// The same provider type-name check applies. Whatever the box holds when the drop-down closes
    /// becomes the new value.
    /// </summary>
    public class TextTypeEditor : UITypeEditor
    {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            if (provider != null)
            {
                IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
                if (edSvc != null)
                {
                    if (provider.GetType().FullName == "System.Windows.Forms.PropertyGridInternal.PropertyDescriptorGridEntry")
                    {
                        TtfRenderer _tmp = (TtfRenderer)context.Instance;
                        TextBox Box = new TextBox();
                        Box.Multiline = true;
                        Box.WordWrap = false;
                        Box.Width = 250;
                        Box.Height = 80;
                        Box.ScrollBars = ScrollBars.Both;
                        Box.Text = value.ToString();
                        Box.BorderStyle = BorderStyle.None;
                        edSvc.DropDownControl(Box);
                        value = Box.Text;
                        edSvc.CloseDropDown();
                    }

                }
            }
            return value;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

    }
}
