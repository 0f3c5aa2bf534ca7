/*
 * Draws text that scrolls horizontally or vertically through the widget and repeats it to fill the
 * widget. The text is Text when no data item is bound, and otherwise the item's value, a string or
 * string array joined into one run with Spacer. Render derives an offset from the time elapsed
 * since construction and from Speed, and wraps it by the measured size of one copy. BuildString or
 * BuildStringH then appends copies until the widget is covered. All drawing happens inside a
 * Monitor lock on the canvas.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Threading;
using LcdStudio.Base;
using LcdStudio.CoreInterfaces;
using Font = System.Drawing.Font;

namespace CoreWidgets
{
  /// <summary>
  /// Summary description for scrolling.
  /// </summary>
  public class ScrollingRenderer : AbstractWidget
  {
    #region variables
    private StringAlignment _horizalign   = StringAlignment.Center;
    /// <summary>
    /// The scroll position depends only on the time since this was set; nothing here resets it.
    /// </summary>
    private DateTime _Start = DateTime.Now;
    private string _Text = "";
    private direction _direction;
    private Font _font = new Font("Arial",8);
    /// <summary>
    /// Size of one copy of BaseString; Render wraps the offsets at it and the build methods compare
    /// against it.
    /// </summary>
    private Size OrigSize;
    /// <summary>
    /// Milliseconds per pixel of movement; for example, 1000 moves the text one pixel a second.
    /// </summary>
    private int _Speed = 1000;
    private string _Spacer = " "; //between entries
    private bool _Invert = false;
    /// <summary>
    /// Current offsets of the text, zero or negative, set by Render and read by the build methods
    /// to decide how many copies are needed.
    /// </summary>
    private int _x;
    private int _y;
    #endregion

    #region Properties (settable)
    [System.ComponentModel.Category("Vertical Scroll")]
    public StringAlignment Horizontal_alignment
    {
      get {return _horizalign;}
      set {_horizalign=value;}
    }
    public direction direction
    {
      get {return _direction;}
      set {_direction=value;}
    }

    public bool Invert
    {
      get { return _Invert; }
      set 
      { 
        _Invert = value;
        SetDirty();
      }
    }

    [System.ComponentModel.Category("Horizontal Scroll")]
    public string Spacer
    {
      get { return _Spacer; }
      set 
      {
        _Spacer = value;
        SetDirty();
      }
    }

    public int Speed 
    {
      get {return _Speed;}
      set 
      {
        _Speed = value;
        // Values below 1 become 1, so Render never divides by zero.
        if (_Speed < 1)
        {
          _Speed = 1;
        }
        SetDirty();
      }
    }

    [System.ComponentModel.Browsable(false)]
    public string XmlFont
    {
      // The font is kept as Base64 text so it can go into XML; the Font property itself is
      // XmlIgnore.
      get { return Base64Encoder.Encode(_font); }
      set
      {
        _font = (Font)Base64Encoder.Decode(value);
        SetDirty();
      }
    }


    [System.Xml.Serialization.XmlIgnore]
    public Font Font
    {
      get {return _font;}
      set
      {
        _font = value;
        SetDirty();
      }
    }
    public string Text 
    { 
      get 
      {
        return _Text;
      }
      set 
      {
        // While a data item is bound, Text reads "[Data]" and BaseString shows the item's value
        // instead.
        if (Data == null)
        _Text = value;
        else
        _Text = "[Data]";
        SetDirty();
      }
    }
    #endregion

    public override bool AcceptsData(LcdDataItem i)
    {
      return true;
    }

    public override bool SetData(LcdDataItem i)
    {
      SetDirty();
      return base.SetData (i);
    }

    private string DataToString (object input)
    {
      // A string has runs of line breaks collapsed to one, and each break becomes Spacer. A single
      // Replace pass turns "\n\n\n" into "\n\n", which is why the loop repeats. Example:
      // "a\n\n\nb" with spacer " " gives "a b".
      if (input.GetType() == typeof(string) )
      {
        string temp = (string)input;
        while (temp.IndexOf("\n\n") != -1)
        {
          temp = temp.Replace("\n\n","\n");
        }
        return temp.Replace("\n",_Spacer);
      }

      // Empty entries are skipped and every other entry is prefixed with Spacer, so the result
      // starts with a spacer. Example: {"a","","b"} gives " a b".
      if (input.GetType() == typeof(string[]))
      {
        string result = "";
        string[] temp = (string[])input;
        for(int i = 0;i < temp.Length; i++)
        {
          if (temp[i] != "")
          {
            result += _Spacer+temp[i];
          }
        }
        return result;
      }

      // Any other value type gives an empty string, and Render then draws only a frame.
      return "";
    }

    public string BaseString
    {
      get 
      {
        // Windows line breaks in Text become Spacer here; DataToString then handles the bare "\n".
        if (Data == null)
          return DataToString( _Text.Replace("\r\n",_Spacer) );
        else
          return DataToString(Data.Value);
      }
    }

    public string BuildString(Graphics g)
    {
      string basestr=BaseString;
      if (basestr == "") return basestr;
      
      string output = basestr;
      this.OrigSize = g.MeasureString(output, _font).ToSize();
      Size newsize = this.OrigSize;

      // Adds spacer plus copy while the text, starting at _x, ends left of the right edge.
      // Example: _x -30, copy 50 wide, widget 100 wide: 20 < 100, so another copy is added. If the
      // longer string measures no wider than one copy, no further copy would help, so the loop
      // ends.
      while (_x + newsize.Width < base.rect.Width)
      {
        output += _Spacer + basestr;
        newsize = g.MeasureString(output, _font).ToSize();
        if (newsize.Width == OrigSize.Width)
        {
          return output;
        }
      }
      return output;
    }
    public string BuildStringH(Graphics g)
    {
      string basestr=BaseString;
      if (basestr == "") return basestr;
      string output = basestr;
      this.OrigSize = g.MeasureString(output, _font).ToSize();
      Size newsize = this.OrigSize;

      while (_y + newsize.Height < base.rect.Height)
      {
        // The vertical version stacks copies on new lines until they pass the bottom edge.
        output += Environment.NewLine + basestr;
        newsize = g.MeasureString(output, _font).ToSize();
        if (newsize.Height == OrigSize.Height)
        {
          return output;
        }
      }
      return output;
    }

    #region rendering 
    public override void Render()
    {
      Bitmap canvas = _Canvas;
      Graphics g = Graphics.FromImage(_Canvas);
      Pen invpen = new Pen(CoreSettings.ColorOn);
      SolidBrush _invbrush = new SolidBrush(CoreSettings.ColorOn);
      StringFormat drawFormat = new StringFormat();
      // The canvas is held for the whole drawing, so other code taking the same lock never sees a
      // half-drawn canvas.
      Monitor.Enter(canvas);
      try
      {
        
        // Inverted draws off-coloured text on a lit background; SourceCopy makes the text pixels
        // replace the background instead of blending with it.
        if (_Invert)
        {
          _invbrush.Color = CoreSettings.ColorOff;
          invpen.Color = CoreSettings.ColorOff;
          //draw the background for the inverted pixel.
          g.Clear(CoreSettings.ColorOn);
          g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;//allow us to invert..
        }
        else
        {
            _invbrush.Color = CoreSettings.ColorOn;
          g.Clear(CoreSettings.ColorOff);
        }

        // The frame is one pixel inside the widget; it is drawn only when there is no text.
        Rectangle r = new Rectangle(0,0,rect.Width -1,rect.Height -1);
        g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit;

        TimeSpan Elapsed = DateTime.Now.Subtract(_Start);
        OrigSize = g.MeasureString(BaseString,_font).ToSize();
        string output="";
        switch(_direction)
        {
          case direction.Horizontal:
            if (OrigSize.Width != 0)
            {
              // Example: Speed 100 with 2550 ms elapsed gives 25 px; with a copy 40 wide this
              // stays 25 after wrapping, and _x becomes -25.
              _x = (int)(Elapsed.TotalMilliseconds / _Speed);
              _x = _x % OrigSize.Width;
              _x = - _x;
            }
            _y = 0;
            output = BuildString(g);
            break;

          case direction.Vertical:
            if (OrigSize.Height != 0)
            {
              _y = (int)(Elapsed.TotalMilliseconds / _Speed);
              _y = _y % OrigSize.Height;
              _y = - _y;
            }
            _x = 0;
            // Horizontal_alignment applies only to vertical scrolling.
            drawFormat.Alignment = _horizalign;
            output = BuildStringH(g);
            
            break;
        }

        if (output == "")
        {
          g.DrawRectangle(invpen,r);
        }
        else
        {
          // The box starts at the negative offset and widens by the same amount, so its far edge
          // stays at the widget's edge.
          r = new Rectangle(_x,_y,base.Width - _x,base.Height - _y);
          g.DrawString(output,_font,_invbrush, r, drawFormat);
        }
      }
      finally
      {
        g.Dispose();
        invpen.Dispose();
        _invbrush.Dispose();
        drawFormat.Dispose();
        // Released in finally, so an exception while drawing still frees the canvas lock.
        Monitor.Exit(canvas);
      }

    }
    #endregion
  }
}
