/*
 * Renders a numeric widget as a pie slice onto the canvas. Render calls CalcValues, clears to the
 * off colour, works out the sweep in degrees, can clip out a centred ellipse to form a ring, then
 * outlines or fills the slice in the on colour. Any exception while drawing is swallowed, so a
 * failed frame leaves only the cleared canvas or a partly drawn slice.
 */
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using LcdStudio.Base;
using LcdStudio.CoreInterfaces;

namespace CoreWidgets
{
  /// <summary>
  /// Summary description for PieRenderer.
  /// </summary>
  public class PieRenderer : AbstractNumericWidget 
  {
    #region private

    private float _value = 100;
    private double _Radius = 360;
    private bool _solid = false;
    private double _InnerSize = 0;
    public float _Angle =0;
    public bool _AutoAngle = true;

    #endregion

    public PieRenderer()
    {
      // Inherited fall-off is zeroed here, and the FallOff override below always reports 0 and
      // discards writes.
      _FallOff = 0;
    }

    #region props

    public double Radius 
    {
      get {return _Radius;}
      set {_Radius = value;}
    }
    public float value
    {
      get {return _value;}
      set {_value = value;}
    }

    public double InnerSize 
    {
      get {return _InnerSize;}
      set {_InnerSize = value;}
    }

    public bool solid
    {
      get {return _solid;}
      set
      {
        _solid = value;
        SetDirty();
      }
    }

    [System.ComponentModel.Browsable(false)]
    public new double FallOff
    {
      get { return 0; }
      set { ; }
    }

    public float StartAngle
    {
      get { return _Angle; }
      set { _Angle = value; }
    }

    public bool AutoAngle
    {
      get { return _AutoAngle; }
      set { _AutoAngle = value; }
    }


    #endregion
    #region overrides

    public override void Render()
    {
      CalcValues();

      Graphics g = System.Drawing.Graphics.FromImage(_Canvas);
      g.Clear(CoreSettings.ColorOff);

      try 
      {
        //doing it this way will allow outward expansion of the center to the outside of the pie
        //which makes the graphs look like the next "level" in dimensions..
        float pieSize = (float)(Radius*_normalizedValue);
            // With no data item bound, value is taken as the sweep in degrees, bypassing Radius
            // scaling.
            if (this.DataItem == "None")
            {
                pieSize = _value;
            }
        //center - 90 degs. 0 degs is RSH
        if (_InnerSize != 0)
        {
          GraphicsPath path = new GraphicsPath();
          // InnerSize is a fraction of the widget size: Width 100 and InnerSize 0.5 give a 50-wide
          // hole starting at x 25.
          int iwidth = (int)(Width*_InnerSize);
          int iheight = (int)(Height*_InnerSize);
          int ix = (Width - iwidth)/2;
          int iy = (Height - iheight)/2;
          Rectangle innerrectangle = new Rectangle(ix,iy,iwidth,iheight);
          path.AddPie(innerrectangle,0,360);
          g.SetClip(path,CombineMode.Exclude);
          path.Dispose();
        }

        if(_AutoAngle)
        {
          // Centres the slice: a sweep of 90 gives a start angle of 45 + 135 = 180.
          _Angle = 45+(360-pieSize)/2;
        }


        if(!_solid)
            using (Pen pen = new Pen(CoreSettings.ColorOn)) g.DrawPie(pen,0,0,Width-1,Height-1,_Angle,pieSize);
        else 
            using (SolidBrush brush = new SolidBrush(CoreSettings.ColorOn)) g.FillPie(brush,0,0,Width-1,Height-1,_Angle,pieSize);
      }
      catch {} //empty handler.. 
      finally
      {
         g.Dispose();
      }      
    }
    #endregion
  }
}
