namespace LcdStudio.Core.InternalPlugins
{
	/// <summary>
	/// A graphic display of Width by Height pixels.
	/// </summary>
	public abstract class AbstractGraphicDisplay
	{
		public abstract int Width { get; }
		public abstract int Height { get; }
	}
}
