using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;


namespace LcdStudio.Base {
	public enum RunMode {
		Design,
		Playlist
	}
}

namespace LcdStudio.CoreInterfaces
{

/// <summary>
/// Delegate used for adding Databitem callbacks.
/// </summary>
public delegate void DataChanged(LcdDataItem item);

public delegate void DispatchCallback(object o);

/// <summary>
/// State of a registered dispatch.
/// </summary>
public enum DispatchState {Waiting,Executing,Finished}



/// <summary>
/// Callback for miix and lcd studio events.
/// </summary>
/// <param name="e"></param>
public delegate void EventCallback(CoreEvent e);



/// <summary>
/// Offer persistance of all settings in the application by using resources that offer this feature.
/// </summary>
public interface IConfigurationService 
{	
	/// <summary>
	/// Get the current configuration.
	/// </summary>
	XmlDocument Settings{get;}
		
	/// <summary>
	/// Serialize an object to Xml.
	/// </summary>
	XmlNode Serialize(object value,XmlSerializer _xs);
}

/// <summary>
/// Interface for the Core service in LcdStudio
/// </summary>
public interface ICoreService {
	/// <summary>
	/// Stop Lcd Studio.
	/// </summary>
	void Stop();
	
	/// <summary>
	/// Startup LcdStudio.
	/// </summary>
	void Run();
}


/// <summary>
/// Offers storage and retreival of host values from Lcd Studio and its plugins.
/// The data items returned are read-only and are refetched from LcdStudio every time.
/// SetValue may be used for manipulated the registred value but do not forget to register
/// the value you would like to change with RegisterVariable.
/// </summary>
public interface IDataService {
	
	/// <summary>
	/// Keys of every registered item; each key can be passed to GetItem, GetValue, SetValue or
	/// LastUsed.
	/// </summary>
	ICollection Keys{get;}

	LcdDataItem GetItem(string key);

	
	/// <summary>
	/// Returns a group id that the group overloads of RegisterVariable take and that
	/// UnRegisterGroup later releases.
	/// </summary>
	int RegisterGroup();
	void UnRegisterGroup(int GroupID);
	
	void UnregisterVariable(string key);
	void RegisterVariable(string key,string treeNode);
	void RegisterVariable(string key,string treeNode,System.Type preferredRenderer);
	/// <summary>
	/// The min and max bound the range a renderer should expect for the value.
	/// </summary>
	void RegisterVariable(string key,string treeNode,double min,double max);

	void RegisterVariable(int group,string key,string treeNode);
	void RegisterVariable(int group,string key,string treeNode,System.Type preferredRenderer);
	void RegisterVariable(int group,string key,string treeNode,double min,double max);


	/// <summary>
	/// Registers a ready-made item instead of building one from a key and a tree node.
	/// </summary>
	void RegisterItem(LcdDataItem item);
	
	/// <summary>
	/// The returned item is a read-only copy refetched on every call, so changes to it are not
	/// stored; use SetValue.
	/// </summary>
	LcdDataItem GetValue(string key);

	/// <summary>
	/// The key must be registered with RegisterVariable first.
	/// </summary>
	void SetValue(string key,object value);

	DateTime LastUsed(string key);
}

/// <summary>
/// Event dispatching service.
/// </summary>
public interface IDispatchService 
{
	/// <summary>
	/// The dispatch runs when its TimeOfExecution is reached and is removed once its state is
	/// Finished.
	/// </summary>
	void Add(Dispatch dispatch);
}

/// <summary>
/// Event system used in Miix and LcdStudio.
/// </summary>
public interface IEventService
{
	/// <summary>
	/// Post a event message.
	/// </summary>
	/// <param name="data"></param>
	void PostEvent(CoreEvent data);

	/// <summary>
	/// Subscribe a <see cref="EventCallback"/> to a certain event type
	/// </summary>
	/// <param name="messageType">event type</param>
	/// <param name="callback">callback method</param>
	void SubscribeEvent(Type messageType, EventCallback callback);

	/// <summary>
	/// UnSubscribe a <see cref="EventCallback"/> from a certain event type
	/// </summary>
	/// <param name="messageType">event type</param>
	/// <param name="callback">callback method</param>
	void UnsubscribeEvent(Type messageType, EventCallback callback); 

}

/// <summary>
/// The mix service is used for programming the LcdStudio UI.
/// </summary>
public interface IGuiService {
	void UnregisterDockPanel(RegisteredDock d);
	void RegisterDockPanel(RegisteredDock d);
	void ShowMainApp();
	void DoTrayIcon();

	ContextMenu TrayMenu {get;}
}

/// <summary>
/// This service is used by plugins that uses the lcdstudio key pad. It offeres notifications
/// of keyboard events.
/// </summary>
public interface IKeypadService {
	/// <summary>
	/// Raised with the key that was pressed; SendKey raises the same notification from code.
	/// </summary>
	event KeypressDelegate OnKeyPress;
	void SendKey(LcdStudioKeys key);
}

/// <summary>
/// All loadable LcdStudio services must implement this interface.
/// </summary>
public interface ILcdService {
	/// <summary>
	/// Release all resources used by this service.
	/// </summary>
	void Unload();

	/// <summary>
	/// This is where all resources should be guaranteed. Do not acquire
	/// resources in the ctor. This is the most safe place for your
	/// LcdStudio service to reside.
	/// </summary>
	void Initialize();

	/// <summary>
	/// Description of the service.
	/// </summary>
	string Description{get;}

}
#region ILicenseService
/// <summary>
/// Type of license.
/// </summary>
public enum LicenseType {
	Demo,
	Retail,
	Beta,
	Alpha
}

/// <summary>
/// The Mix developer/900.
/// </summary>
public interface ILicenseService_ {
	/// <summary>
	/// True if the license file has been successfully verified.
	/// </summary>
	bool Verified {
		get;
	}
	

	/// <summary>
	/// True if the license file has been loaded.
	/// </summary>
	bool Loaded {
		get;
	}


	/// <summary>
	/// The emailaddress tied to the license.
	/// </summary>
	string Email {
		get;
	}
	

	/// <summary>
	/// Type of license.
	/// </summary>
	LicenseType LicenseType
	{
		get;
	}
	

	/// <summary>
	/// The LcdStudio license key.
	/// </summary>
	string LicenseId {
		get;
	}
	

	/// <summary>
	/// True if this is a license for a langauge maintainer.
	/// </summary>
	bool Translator{
		get;
	}
	

	/// <summary>
	/// True if the license has expired.	
	/// </summary>
	bool Expired {
		get;
	}
	

	/// <summary>
	/// The expire date of the license.
	/// </summary>
	DateTime ExpireDate {
		get;
	}
	

	/// <summary>
	/// True if this is a developer license.
	/// </summary>
	bool Developer {
		get;
	}
	

	/// <summary>
	/// The id of the host machine that is using the license.
	/// </summary>
	string InstallationId {
		get;
	}

	/// <summary>
	/// Load and verify a license.
	/// </summary>
	/// <param name="filename">The path to the license file.</param>
	/// <returns>True when the license was sucessfully loaded and verified.</returns>
	bool Load(string filename);
	
	/// <summary>
	/// Browse the system for license files and validate them. The firs license file
	/// found will be the one used to enable certain developer features in lcd studio related
	/// to mix development. I will not serialize the path to this file, so next time this demand
	/// is met the license file will have to be validated again. Dont use this method repeatedly
	/// this method should only be used when the application is launched.
	/// </summary>
	/// <param name="filename">The name of the file including extension. This is used by the licenseservice to filter out license files.</param>
	/// <returns>True when a license was found. <see cref="Load"/> to verify it</returns>
	bool Browse(string filename);
}
#endregion
#region IPlugin
/// <summary>
/// A loadable plugin; Initialize receives its stored settings node and Unload the node to write
/// back into.
/// </summary>
public interface IPlugin 
{
	/// <summary>
	/// Config panel or null if the plugin needs no configuration.
	/// </summary>
	Control ConfigPanel { get;}



	/// <summary>
	/// True if the plugin wants to be serialized.
	/// </summary>
	bool Serializable {get;}

	/// <summary>
	/// Configure and initialize a plugin.
	/// </summary>
	/// <param name="configNode"></param>
	void Initialize(XmlNode configNode);
	
	/// <summary>
	/// Prepare for removal.
	/// </summary>
	void Unload(XmlNode configNode);
}

/// <summary>
/// <see cref="IPlugin"/>
/// </summary>
public interface IPlugin2:IPlugin {
	/// <summary>
	/// Tell the plugin it is time to store its settings.
	/// </summary>
	/// <param name="configNode"></param>
	void SerializeSettings(System.Xml.XmlNode configNode);
}
#endregion


#region IPluginService
public interface IPluginService {
	void Unload(PluginItem item);

	/// <summary>
	/// Store settings and unload all plugins.
	/// </summary>
	void SerializeAll();
	void UnloadAll();
	
	
	/// <summary>
	/// The ID tells instances of the same plugin type apart in Registry.
	/// </summary>
	IPlugin Load(System.Type pluginType,string ID);
	IPlugin Load(System.Type pluginType,XmlNode configNode,string ID);

	Hashtable Registry {get;}
}
#endregion


/// <summary>
/// The int returned by AddIcon is the iconID that AddItem takes, and AddItem returns the id that
/// RemoveItem takes.
/// </summary>
public interface IToolboxView{
	int   AddIcon(Image ic);
	int AddItem(string TabName, string ItemName, int iconID, Type Type);
	int RemoveItem(int Id);
	ArrayList Items { get;}
	ImageList ImageList {get;}
}
}
