/*
 * Posted by CoreSettings once it has set new preview colours, so that widgets holding pictures in
 * the old colours rebuild them.
 */
using LcdStudio.CoreInterfaces;

namespace CorePlugins.Gui
{
	public class ColorsChanged : CoreEvent
	{
		public ColorsChanged(object sender) : base(sender, null)
		{
		}
	}
}
