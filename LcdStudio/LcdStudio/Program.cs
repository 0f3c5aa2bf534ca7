using System;
using LcdStudio.CoreInterfaces;

namespace LcdStudio
{
	/// <summary>
	/// The program a user starts: ServiceManager loads the core services, and the core service runs
	/// the designer.
	/// </summary>
	public class Program
	{
		[STAThread]
		public static void Main()
		{
			ServiceManager.Initialize();
			ICoreService core = (ICoreService)ServiceManager.GetService(typeof(ICoreService));
			core.Run();
		}
	}
}
