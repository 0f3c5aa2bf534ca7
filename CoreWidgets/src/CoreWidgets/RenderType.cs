/*
 * Declares the RenderType enumeration with its two values, Type1 and Type2.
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
	public enum RenderType
	{
       Type1,
	   Type2,
	} ;
}
