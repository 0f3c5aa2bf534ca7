/*
 * Picks the preview colours for lit pixels, unlit pixels and background from the color attribute
 * of the Preview element in the configuration settings. It stores them in static fields shared by
 * every instance. With no Preview element white on blue is used, and the values 1 and 2 give black
 * on green-yellow and black on light grey. Once the colours are set, a ColorsChanged event is
 * posted.
 */
using System.Xml;
using LcdStudio.CoreInterfaces;
namespace LcdStudio.Base
{
	public class CoreSettings
	{
		public static bool FirstRun = false;

		public static System.Drawing.Color ColorOn = System.Drawing.Color.Black, ColorOff = System.Drawing.Color.Transparent, ColorBackGround  = System.Drawing.Color.Green;

		public CoreSettings()
		{
			IConfigurationService cfg = (IConfigurationService)ServiceManager.GetService(typeof(IConfigurationService));
			if (cfg!=null)
			{
				XmlNode node = cfg.Settings.DocumentElement.SelectSingleNode("Preview");
				if (node==null)
				{
					ColorOn = System.Drawing.Color.White;
					ColorOff = System.Drawing.Color.Transparent;
					ColorBackGround  = System.Drawing.Color.Blue;
					PostColorsChanged();
					return;
				}

				XmlAttribute att = node.Attributes["color"];
				// Any other value leaves the colours as they were, which at first is black on
				// green.
				switch (att.Value)
				{
					case "0" :
						ColorOn = System.Drawing.Color.White;
						ColorOff = System.Drawing.Color.Transparent;
						ColorBackGround  = System.Drawing.Color.Blue;
						break;
					case "1" :
						ColorOn = System.Drawing.Color.Black;
						ColorOff = System.Drawing.Color.Transparent;
						ColorBackGround  = System.Drawing.Color.GreenYellow;
						break;
					case "2" :
						ColorOn = System.Drawing.Color.Black;
						ColorOff = System.Drawing.Color.Transparent;
						ColorBackGround  = System.Drawing.Color.LightGray;
						break;
				}
					
				PostColorsChanged();
			}
			
		}

		private void PostColorsChanged()
		{
			IEventService events = (IEventService)ServiceManager.GetService(typeof(IEventService));
			if (events!=null)
				events.PostEvent(new CorePlugins.Gui.ColorsChanged(this));
		}
	}
}
