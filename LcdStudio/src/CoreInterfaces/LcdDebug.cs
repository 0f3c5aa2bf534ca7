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
					AppSettingsReader a = new AppSettingsReader();
					// Reads "LogDetails" from appSettings; a missing or invalid value gives 0.
					int o = (int)a.GetValue("LogDetails",typeof(int));

					return o;
				}
				catch
				{
					return 0;
				}
			}
		}
	}
}
