/*
 * Keeps one process-wide table that maps source strings and control property keys to display text
 * for localization. GetString and Localize add whatever text they first see when a key is missing,
 * so the table grows as the program runs. Save writes the non-empty entries to an XML StringTable
 * file. Load merges StringItem entries back into the table. Calling Load before GetString or
 * Localize lets values from the file replace the text found in code.
 */
using System;
using System.Collections.Specialized;
using System.Windows.Forms;
using System.Xml;
using System.Collections;
using System.Reflection;


namespace LcdStudio.CoreInterfaces
{
public class StringManager
{
	private static string _Language= "English";

	/// <summary>
	/// StringDictionary stores keys in lower case, so lookups ignore case and Save writes keys in
	/// lower case.
	/// </summary>
	private static StringDictionary _Dictionary = new StringDictionary();
	
	public static string GetString(string input)
	{
		if (_Dictionary.ContainsKey(input))
			return _Dictionary[input];
		else
		{
			// A missing key is stored mapping to itself, so it appears in the next Save for
			// translation.
			_Dictionary[input] = input;
			return input;
		}
	}
	

	/// <summary>
	/// 
	/// </summary>
	/// <param name="Key">Developer seen value.</param>
	/// <param name="Default">If the stringtable does not contain the Key use the Default and added the default value to the stringtable.</param>
	public static string GetString(string Key,string Default)
	{
		if (_Dictionary.ContainsKey(Key))
			return _Dictionary[Key];
		else
		{
			// The first Default seen for a key is kept; later calls with a different default still
			// return the stored value.
			_Dictionary[Key] = Default;
			return Default;
		}
	}

	public static void Save(string FileName)
	{
		XmlDocument xd =new XmlDocument();
		XmlNode o = xd.CreateNode(XmlNodeType.Element, "StringTable", null);
		
		XmlAttribute a = xd.CreateAttribute("Language");
		a.Value = _Language;
		o.Attributes.Append(a);
		xd.AppendChild(o);
		
		System.Collections.IEnumerator e = _Dictionary.Keys.GetEnumerator();
		ArrayList list = new ArrayList();

		e.Reset();

		while(e.MoveNext())
		{
			if (_Dictionary[e.Current.ToString()] != "")
				list.Add(e.Current.ToString());
		}

		// Keys are sorted so the saved file lists its entries in alphabetical order.
		list.Sort();

		for(int i = 0; i< list.Count;++i)
		{
			if ((_Dictionary[(string) list[i]] != null) && (_Dictionary[(string) list[i]].Length != 0))
			{
				XmlNode n= xd.CreateNode(XmlNodeType.Element, "StringItem", null);	
				XmlAttribute key=xd.CreateAttribute("Key");		
				XmlAttribute val = xd.CreateAttribute("Value");
				key.Value = (string)list[i];		
				val.Value = _Dictionary[(string) list[i]];
				n.Attributes.Append(key);
				n.Attributes.Append(val);
				o.AppendChild(n);
			}
		}
		xd.Save(FileName);
	}
	
	public static void Load(string FileName)
	{
		XmlDocument xd =new XmlDocument();
		xd.Load(FileName);
		
		XmlNodeList node = xd.SelectNodes("//StringItem");
		string key,val;
		foreach (XmlNode x in node)
		{
			 key = x.Attributes["Key"].Value;
			 val = x.Attributes["Value"].Value;
			// Loaded values overwrite entries already in the table.
			_Dictionary[key] = val;
		}
	}

	public static void Localize(object o) 
	{ 
		Type obj_type = o.GetType();

		try
		{
			PropertyInfo p = obj_type.GetProperty("Text");

			if (p != null)
			{
				// The key is the object's full type name plus ".Text", for example
				// "App.MainForm.Text".
				string key = obj_type.FullName + ".Text";
				if (_Dictionary.ContainsKey(key))
				{
					try
					{
						p.SetValue(o,_Dictionary[key],null);
					}
					catch     
					{

					}
				}
				else
				{
					string text = (string) p.GetValue(o,null);
					if (text != "")
					{
						_Dictionary[key] = text;
					}
				}
			}

			foreach (FieldInfo f in obj_type.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.NonPublic))
			{
				PropertyInfo[] m = f.FieldType.GetProperties();

				for(int i = 0; i < m.Length;++i)
				{
					PropertyInfo p1;
					if(((m[i].Name.IndexOf("Text") != -1) || (m[i].Name.IndexOf("Description") != -1)) && (m[i].PropertyType == typeof(string)))
						p1 = m[i];
					else 
						p1 = null;

					if (p1 != null && f.GetValue(o) != null)
					{
						// The key joins the type name, the field's ToString (its type and name)
						// and the property name, for example
						// "App.MainForm.System.Windows.Forms.Button okButtonText".
						string key = obj_type.FullName + "." + f.ToString() + m[i].Name;
						if (_Dictionary.ContainsKey(key))
						{
							try
							{
								p1.SetValue(f.GetValue(o),_Dictionary[key],null);
							}
							catch     
							{

							}
						}
						else
						{
							string text = (string) p1.GetValue(f.GetValue(o),null);
							if (text != "")
							{
								_Dictionary[key] = text;
							}
						}
					}
				}
			}
		}
		catch(Exception e)
		{
			throw e;
		}
	}
}

}

namespace CoreInterfaces
{
	public interface IFriendlyEditor
	{
		void UpdateData(object o);
	}
}
