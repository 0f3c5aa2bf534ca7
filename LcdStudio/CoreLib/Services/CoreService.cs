/*
 * Starts and stops the program. Run adds the data, dispatch and display services, reads the
 * preview colours and the string table, creates the designer window, loads the plug-ins that the
 * settings list and the saved design, and runs the window; closing the window calls Stop, which
 * stores the design, the plug-in settings and the string table and unloads every service.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using LcdStudio.Base;
using LcdStudio.Core.Data;
using LcdStudio.Core.Designer;
using LcdStudio.CoreInterfaces;

namespace LcdStudio.Core.Services
{
	public class CoreService : AbstractLcdStudioService, ICoreService
	{
		private DesignerForm _Designer;

		public static string StringsFile
		{
			get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Strings.xml"); }
		}

		public void Run()
		{
			ServiceManager.AddService(new DataService());
			ServiceManager.AddService(new DispatchService());
			ServiceManager.AddService(new DisplayManager());
			new CoreSettings();
			if (File.Exists(StringsFile))
				StringManager.Load(StringsFile);

			_Designer = new DesignerForm();
			ServiceManager.AddService(_Designer);

			IConfigurationService cfg = (IConfigurationService)ServiceManager.GetService(typeof(IConfigurationService));
			IPluginService plugins = (IPluginService)ServiceManager.GetService(typeof(IPluginService));
			foreach (XmlElement node in cfg.Settings.DocumentElement.SelectNodes("Plugins/Plugin"))
				plugins.Load(Type.GetType(node.GetAttribute("Type"), true), node, node.GetAttribute("ID"));

			_Designer.LoadDesign();
			StringManager.Localize(_Designer);
			Application.Run(_Designer);
		}

		public void Stop()
		{
			DesignerForm designer = _Designer;
			if (designer == null)
				return;
			_Designer = null;
			designer.SaveDesign();
			((IPluginService)ServiceManager.GetService(typeof(IPluginService))).SerializeAll();
			StringManager.Save(StringsFile);
			ServiceManager.UnloadAllServices(false);
			designer.Close();
		}
	}
}
