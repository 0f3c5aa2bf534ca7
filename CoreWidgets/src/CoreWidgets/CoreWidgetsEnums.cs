/*
 * Enumerations for image sizing, scroll direction, dithering style, orientation and solid or
 * wireframe rendering.
 */
namespace CoreWidgets
{
	public enum SizeMode
	{
		FitToSize = 0,
		RealSize = 1,
	};

	public enum ScrollDirection
	{
		Horizontal = 0,
		None = 1,
		Vertical = 2,
		Auto = 3,
	};

	public enum DitherStyle
	{
		Level_Based,
		Bayer,   // 2x2
        Floyd,
        Ordered4x4,
        Ordered16x16,
	};

	public enum direction
	{
		Horizontal,
		Vertical
	};

    public enum RenderMode
    {
        Solid,
        WireFrame
    }
}
