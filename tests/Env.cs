using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using LcdStudio.Core.Data;
using LcdStudio.Core.Designer;
using LcdStudio.Core.Services;
using LcdStudio.CoreInterfaces;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>
	/// Puts ServiceManager into a known state: the settings file written as given (or absent),
	/// then the core services loaded from it, as the program loads them.
	/// </summary>
	public static class Env
	{
		public const string Settings = "<LcdStudio><Preview color=\"1\"/><Display Width=\"160\" Height=\"43\"/>" +
			"<Plugins><Plugin ID=\"CoreWidgets\" Type=\"CoreWidgets.CoreWidgets, CoreWidgets\"/></Plugins></LcdStudio>";

		public static void Core(string settings)
		{
			ServiceManager.Initialize();
			ServiceManager.UnloadAllServices(false);
			if (settings == null)
				File.Delete(ConfigurationService.FileName);
			else
				File.WriteAllText(ConfigurationService.FileName, settings);
			ServiceManager.UnloadAllServices(true);
		}

		/// <summary>
		/// The core plus the services CoreService.Run adds, for widgets used outside the window.
		/// </summary>
		public static IDataService Widgets()
		{
			Core(Settings);
			ServiceManager.AddService(new DataService());
			ServiceManager.AddService(new DispatchService());
			ServiceManager.AddService(new DisplayManager());
			new LcdStudio.Base.CoreSettings();
			return Data;
		}

		public static IDataService Data
		{
			get { return (IDataService)ServiceManager.GetService(typeof(IDataService)); }
		}

		public static T Get<T>()
		{
			return (T)ServiceManager.GetService(typeof(T));
		}

		/// <summary>
		/// Runs the program (CoreService.Run) and, once its window waits for input, calls whileRunning
		/// with the window and then closes it, which stops the program.
		/// </summary>
		public static void RunProgram(Action<DesignerForm> whileRunning)
		{
			Exception failure = null;
			EventHandler idle = null;
			idle = delegate
			{
				Application.Idle -= idle;
				DesignerForm form = (DesignerForm)ServiceManager.GetService(typeof(IToolboxView));
				try
				{
					whileRunning(form);
				}
				catch (Exception e)
				{
					failure = e;
				}
				form.Close();
			};
			Application.Idle += idle;
			Get<ICoreService>().Run();
			if (failure != null)
				throw new Exception("While running", failure);
		}

		/// <summary>
		/// Waits at most five seconds for the condition.
		/// </summary>
		public static bool WaitFor(Func<bool> condition)
		{
			DateTime end = DateTime.Now.AddSeconds(5);
			while (!condition() && DateTime.Now < end)
				System.Threading.Thread.Sleep(10);
			return condition();
		}

		public static bool Lit(Bitmap b, int x, int y)
		{
			return b.GetPixel(x, y).ToArgb() == LcdStudio.Base.CoreSettings.ColorOn.ToArgb();
		}

		public static int LitCount(Bitmap b, Rectangle r)
		{
			int n = 0;
			for (int y = r.Top; y < r.Bottom; y++)
				for (int x = r.Left; x < r.Right; x++)
					if (Lit(b, x, y))
						n++;
			return n;
		}

		/// <summary>
		/// Pixels drawn on at all; text is drawn smoothed under Mono, so not all in ColorOn.
		/// </summary>
		public static int Inked(Bitmap b, Rectangle r)
		{
			return Pattern(b.Clone(r, b.PixelFormat)).Replace("0", "").Length;
		}

		/// <summary>
		/// The canvas as a string of 1 (drawn on) and 0 (untouched), row by row.
		/// </summary>
		public static string Pattern(Bitmap b)
		{
			System.Text.StringBuilder s = new System.Text.StringBuilder();
			for (int y = 0; y < b.Height; y++)
				for (int x = 0; x < b.Width; x++)
					s.Append(b.GetPixel(x, y).A > 0 ? '1' : '0');
			return s.ToString();
		}

		public static string DataFile(string name)
		{
			return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", name);
		}
	}
}
