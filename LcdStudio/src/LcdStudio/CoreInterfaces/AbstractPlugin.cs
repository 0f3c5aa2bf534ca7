/*
 * Gives plugins a default lifecycle for their settings. Initialize either deserializes a saved XML
 * node into an object of ConfigType, or creates a fresh instance and lets InitializeSettings fill
 * in defaults. SerializeSettings and Unload append the current settings as a child of the given
 * node. The settings object lives in the shared _settings field, which the Settings property and
 * subclasses read and replace. Writing settings out goes through the configuration service, so
 * that service must be registered before saving.
 */
using System;

namespace LcdStudio.CoreInterfaces
{
	public abstract class AbstractPlugin : IPlugin2
	{

		#region IPlugin2 Members
		public virtual System.Windows.Forms.Control ConfigPanel
		{
			get { return null;}
		}
		
		public virtual bool Serializable
		{
			get { return true; }
		}

		protected object _settings;

		public object Settings
		{
			get { return _settings;}
			set { _settings = value;}
		}

		public virtual Type ConfigType
		{
			get { return typeof(object);}
		}
		
		public virtual object Deserialize(System.Xml.XmlNode configNode)
		{
			// The serializer is built for ConfigType, so a subclass that overrides ConfigType gets
			// its own settings class.
			System.Xml.Serialization.XmlSerializer xSer = new System.Xml.Serialization.XmlSerializer(ConfigType);
			System.Xml.XmlReader xReader = new System.Xml.XmlNodeReader(configNode);
			_settings = xSer.Deserialize(xReader);
			return _settings;		
		}
		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand)]
		public virtual void Initialize(System.Xml.XmlNode configNode)
		{
			if (configNode!=null)
			{
				try 
				{
					// A node that cannot be read as ConfigType (the serializer wraps the cause in an
					// InvalidOperationException) falls back to a default instance, and
					// InitializeSettings is not called on that path; other exceptions propagate to
					// the caller.
					_settings = Deserialize(configNode);
				}
				catch(Exception e) when (e is System.Xml.XmlException || e is InvalidOperationException) 
				{
					_settings = Activator.CreateInstance(ConfigType);
				}
			}
			else
			{
				_settings = Activator.CreateInstance(ConfigType);
				InitializeSettings();
			}
		}
		public virtual void InitializeSettings()
		{}
		

		#endregion
		
		#region IPlugin Members

		public virtual void SerializeSettings(System.Xml.XmlNode configNode)
		{
			if (_settings != null && configNode	!= null)
			{
				IConfigurationService ser = (IConfigurationService)ServiceManager.GetService(typeof(IConfigurationService));
				configNode.AppendChild(ser.Serialize(_settings, new System.Xml.Serialization.XmlSerializer(ConfigType)));
			}
		}

		public virtual void Unload(System.Xml.XmlNode configNode)
		{
			if (_settings != null && configNode	!= null)
			{
				IConfigurationService ser = (IConfigurationService)ServiceManager.GetService(typeof(IConfigurationService));
				configNode.AppendChild(ser.Serialize(_settings, new System.Xml.Serialization.XmlSerializer(ConfigType)));
			}
		}
		#endregion
	}
}
