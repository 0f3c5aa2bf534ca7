/*
 * Loads plug-ins and keeps them in Registry by ID. Each plug-in has its own node in the settings,
 * the Plugins/Plugin element with its ID (created when absent): its settings are written into that
 * node, emptied first, and its first child element is handed back to Initialize at the next load.
 */
using System;
using System.Collections;
using System.Xml;
using LcdStudio.CoreInterfaces;

namespace LcdStudio.Core.Services
{
	public class PluginService : AbstractLcdStudioService, IPluginService
	{
		/// <summary>
		/// Maps each plug-in ID to its PluginItem; _Nodes maps the same ID to its settings element,
		/// and Load with an existing ID replaces both entries.
		/// </summary>
		private Hashtable _Registry = new Hashtable();
		private Hashtable _Nodes = new Hashtable();

		public Hashtable Registry
		{
			get { return _Registry; }
		}

		public IPlugin Load(Type pluginType, string ID)
		{
			return Load(pluginType, null, ID);
		}

		public IPlugin Load(Type pluginType, XmlNode configNode, string ID)
		{
			PluginItem item = new PluginItem();
			item.ID = ID;
			// This assembly-qualified form is what Type.GetType reads back from the Type attribute
			// at the next start; it is written only when PluginNode creates the node.
			item.Type = pluginType.FullName + ", " + pluginType.Assembly.GetName().Name;
			XmlElement node = (XmlElement)configNode;
			if (node == null)
				node = PluginNode(item);
			item.PluginRef = (IPlugin)Activator.CreateInstance(pluginType);
			// The plug-in receives null when its node holds no element child, as on first load.
			item.PluginRef.Initialize(FirstElement(node));
			item.Loaded = true;
			_Nodes[ID] = node;
			_Registry[ID] = item;
			return item.PluginRef;
		}

		public void Unload(PluginItem item)
		{
			item.PluginRef.Unload(EmptyNode(item));
			item.Loaded = false;
			_Registry.Remove(item.ID);
			_Nodes.Remove(item.ID);
		}

		public void SerializeAll()
		{
			foreach (PluginItem item in _Registry.Values)
			{
				IPlugin2 plugin = item.PluginRef as IPlugin2;
				if (plugin != null && plugin.Serializable)
					plugin.SerializeSettings(EmptyNode(item));
			}
			// After saving, every plug-in is also unloaded.
			UnloadAll();
		}

		public void UnloadAll()
		{
			// Unload removes entries from _Registry, so the loop walks a copy; enumerating the
			// Hashtable while it changes would throw.
			foreach (PluginItem item in new ArrayList(_Registry.Values))
				Unload(item);
		}

		public override void Unload()
		{
			UnloadAll();
		}

		private XmlElement EmptyNode(PluginItem item)
		{
			XmlElement node = (XmlElement)_Nodes[item.ID];
			// Only child nodes are removed; the ID and Type attributes are not children, so they
			// survive and the node is still found next time.
			while (node.HasChildNodes)
				node.RemoveChild(node.FirstChild);
			return node;
		}

		private static XmlElement FirstElement(XmlElement node)
		{
			foreach (XmlNode child in node.ChildNodes)
			{
				if (child is XmlElement)
					return (XmlElement)child;
			}
			return null;
		}

		private static XmlElement PluginNode(PluginItem item)
		{
			XmlDocument settings = ((IConfigurationService)ServiceManager.GetService(typeof(IConfigurationService))).Settings;
			XmlElement plugins = (XmlElement)settings.DocumentElement.SelectSingleNode("Plugins");
			if (plugins == null)
				plugins = (XmlElement)settings.DocumentElement.AppendChild(settings.CreateElement("Plugins"));
			// The first Plugin element with a matching ID wins.
			foreach (XmlElement node in plugins.SelectNodes("Plugin"))
			{
				if (node.GetAttribute("ID") == item.ID)
					return node;
			}
			XmlElement created = settings.CreateElement("Plugin");
			created.SetAttribute("ID", item.ID);
			created.SetAttribute("Type", item.Type);
			// Appended into Settings, so ConfigurationService.Unload saves it.
			return (XmlElement)plugins.AppendChild(created);
		}
	}
}
