namespace LcdStudio.CoreInterfaces
{
/// <summary>
/// The order of these values is their numeric value, so new keys should be added at the end.
/// </summary>
public enum LcdStudioKeys		// this is just a rename of the mcutypes to enhance the main api.
{
	NextDesign,
	PreviousDesign,
	/// <summary>
	/// Locks the rotation of the screen.
	/// </summary>
	LockRotation,
	/// <summary>
	/// Unlocks the rotation of the screen.
	/// </summary>
	UnlockRotation,
	Button1,
	Button2,
	Button3,
	Button4
}



public delegate void KeypressDelegate(LcdStudioKeys key);
}
