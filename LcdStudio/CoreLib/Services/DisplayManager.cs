/*
 * Hands out the display the designer lays out for. The LCD device itself is not part of this
 * program: the current display is the stand-in of stubs/, sized from the settings.
 */
using LcdStudio.Core.InternalPlugins;
using LcdStudio.CoreInterfaces;

namespace LcdStudio.Core.Services
{
	public interface IDisplayManager
	{
		DisplayItem GetDisplay();
	}

	/// <summary>
	/// The entry of one display; Display is the AbstractGraphicDisplay itself.
	/// </summary>
	public class DisplayItem
	{
		public object Display;
	}

	public class DisplayManager : AbstractLcdStudioService, IDisplayManager
	{
		private DisplayItem _Current;

		public override void Initialize()
		{
			_Current = new DisplayItem();
			_Current.Display = new StandInDisplay();
		}

		public DisplayItem GetDisplay()
		{
			return _Current;
		}
	}
}
