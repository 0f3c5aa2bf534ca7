/*
 * STAND-IN: the LCD device is a host device that is not rebuilt here. This plain stand-in display
 * only has the size the designer lays out for, read from the Display element of the settings
 * (<Display Width="160" Height="43"/>), 160 by 43 where that element is absent.
 */
using System.Xml;
using LcdStudio.CoreInterfaces;

namespace LcdStudio.Core.InternalPlugins
{
	public class StandInDisplay : AbstractGraphicDisplay
	{
		private int _Width = 160;
		private int _Height = 43;

		public StandInDisplay()
		{
			IConfigurationService cfg = (IConfigurationService)ServiceManager.GetService(typeof(IConfigurationService));
			XmlElement node = (XmlElement)cfg.Settings.DocumentElement.SelectSingleNode("Display");
			if (node != null)
			{
				_Width = int.Parse(node.GetAttribute("Width"));
				_Height = int.Parse(node.GetAttribute("Height"));
			}
		}

		public override int Width
		{
			get { return _Width; }
		}

		public override int Height
		{
			get { return _Height; }
		}
	}
}
