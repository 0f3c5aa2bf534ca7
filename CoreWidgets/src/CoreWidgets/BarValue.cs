/*
 * Enumerations for vertical and horizontal alignment, the direction in which a bar fills, and
 * whether a data value affects position or speed.
 */
using System.Windows.Forms;
using System.Drawing.Design;
using System.Xml.Serialization;
using LcdStudio.Base;
using System.Security.Cryptography;
using ZedGraph;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;


namespace CoreWidgets
{
	public enum VerticalAlignment
	{
		Top = 0,
		Center = 1,
		Bottom = 2,
	};

	public enum HorizontalAlignment
	{
		Left = 0,
		Center = 1,
		Right = 2,
	}

	public enum BarStyle
	{
		BottomToTop,
		TopToBottom,
		LeftToRight,
		RightToLeft,
		CenterUpDown,
		CenterLeftRight
	}
		
	public enum DataAffection
	{
		Position,
		Speed
	}

}
