/*
 * Event posted with a changed widget as sender and no event arguments.
 */
namespace LcdStudio.Base
{
	#region Events

	public class WidgetChanged : LcdStudio.CoreInterfaces.CoreEvent
	{
		public WidgetChanged(object o) : base (o,null)
		{
		}
	}
	#endregion

}
