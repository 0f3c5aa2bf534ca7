/*
 * Reads the LogDetails app setting as an integer log level; any read failure yields 0.
 */
using System.Configuration;

namespace CoreInterfaces
{
	public class LcdDebug
	{
		public static int LogLevel
		{
			get
			{
				try
				{
					AppSettingsReader reader = new AppSettingsReader();
					return (int)reader.GetValue("LogDetails",typeof(int));
				}
				catch
				{
					return 0;
				}
			}
		}
	}
}
