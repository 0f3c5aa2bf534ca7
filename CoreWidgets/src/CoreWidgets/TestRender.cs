/*
 * Draws a test pattern on the canvas in the on colour, without clearing it first: a border one
 * pixel in from the right and bottom, plus both diagonals.
 */
using System.Drawing;
using System.Drawing.Design;
using LcdStudio.Base;
using LcdStudio.CoreInterfaces;
using Font = System.Drawing.Font;

namespace CoreWidgets
{
  public class TestRender : AbstractWidget 
  {
    public override void Render()
    {
      Graphics g = Graphics.FromImage(_Canvas);
      Rectangle r = new Rectangle(0,0,rect.Width -1,rect.Height -1);

      Pen invpen = new Pen(CoreSettings.ColorOn);

      //DRAW IT.
      g.DrawRectangle(invpen,r);
      g.DrawLine(invpen,r.X,r.Y,r.Right,r.Bottom);
      g.DrawLine(invpen,r.X,r.Bottom,r.Right,r.Top);
      invpen.Dispose();
      g.Dispose();
    }
  }
}
