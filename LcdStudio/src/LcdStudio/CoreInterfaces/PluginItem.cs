using LcdStudio.CoreInterfaces;
using System.Windows.Forms;
using System;
using System.Drawing;


namespace LcdStudio.CoreInterfaces
{
	/// <summary>
	/// ToString() is used in the load plugin dialogs. 
	/// </summary>
	public class PluginItem 
	{	
		public string		ID;		
		public string[]	Depends;
		public string		Description;
		public string		Type;
		public bool			Loaded;			// the plugin is already loaded
		public bool			Visible;		// the plugin wants to be visible in the toolbox		
		public IPlugin	PluginRef;

		public override string ToString()
		{
			string padding ="";
			Bitmap b = new Bitmap(1,1);
			Graphics g = Graphics.FromImage(b);
			// Pads the ID with spaces until it measures at least 90 pixels in 8 pt Microsoft Sans
			// Serif, so descriptions line up in the dialog. Each test adds one space.
			Font font = new Font("Microsoft Sans Serif",8);
			while (g.MeasureString(ID+padding+"x",font).Width < 90)
			{
				padding += " ";
			}

			font.Dispose();
			g.Dispose();
			b.Dispose();
			return ID + padding + "\t" + Description;
		}
	}
}
