/*
 * Keeps the program's settings: LcdStudio.xml beside the program, read at Initialize (an empty
 * LcdStudio document where the file is absent) and written back at Unload.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using LcdStudio.CoreInterfaces;

namespace LcdStudio.Core.Services
{
	public class ConfigurationService : AbstractLcdStudioService, IConfigurationService
	{
		private XmlDocument _Settings;

		public static string FileName
		{
			get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LcdStudio.xml"); }
		}

		public XmlDocument Settings
		{
			get { return _Settings; }
		}

		public override void Initialize()
		{
			_Settings = new XmlDocument();
			if (File.Exists(FileName))
				_Settings.Load(FileName);
			else
				_Settings.AppendChild(_Settings.CreateElement("LcdStudio"));
		}

		/// <summary>
		/// The object as the serializer writes it, as a node of Settings ready to be appended.
		/// </summary>
		public XmlNode Serialize(object value, XmlSerializer _xs)
		{
			XmlDocument doc = new XmlDocument();
			using (XmlWriter writer = doc.CreateNavigator().AppendChild())
			{
				_xs.Serialize(writer, value);
			}
			return _Settings.ImportNode(doc.DocumentElement, true);
		}

		public override void Unload()
		{
			_Settings.Save(FileName);
		}
	}
}
