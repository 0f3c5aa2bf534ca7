using System;
using System.Collections;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;


namespace LcdStudio.CoreInterfaces
{
/// <summary>
/// Abstract base class which extends <see cref="ILcdService" /> with functionality found in all events.
/// </summary>
public class AbstractLcdStudioService:ILcdService
{		
	#region ILcdService Members
	/// <summary>
	/// See <see cref="ILcdService.Unload"/> for more details.
	/// </summary>
	public virtual void Unload() {}

	/// <summary>
	/// See <see cref="ILcdService.Initialize"/> for more details.
	/// </summary>
	public virtual void Initialize() { }

	/// <summary>
	/// See <see cref="ILcdService.Description"/> for more details.
	/// </summary>
	public virtual string Description {
		// Uses the full type name, so two instances of one class share a description.
		get {return this.GetType().ToString() + " Service";}
	}

	public override string ToString() {
		return Description;
	}

	#endregion
}

/// <summary>
/// Exceptions that are thrown when something is wrong in a lcdstudio service.
/// </summary>
[Serializable()]
public class LcdServiceException: Exception {
	/// <summary>
	/// Empty ctor is required when implementing ISerializable.
	/// </summary>				
	public LcdServiceException(){}	
	public LcdServiceException(string s,Exception e):base(s , e){}
	protected LcdServiceException(System.Runtime.Serialization.SerializationInfo s,System.Runtime.Serialization.StreamingContext sc):base(s , sc){}
	public LcdServiceException(string description):base(description){}
}


/// <summary>
/// Service factory class used in LcdStudio and MiX. Manages high level services such as licensing, data dispatching, 
/// Gui, configuration etc. Please look at <see cref="ILcdService"/> for indormation about lcdservices.
/// </summary>
public sealed class ServiceManager
{

	/// <summary>
	/// Load order matters: configuration comes first and plugins last, because later services may
	/// look up earlier ones in Initialize.
	/// </summary>
	private	static ArrayList ServiceTable = new ArrayList();
	/// <summary>
	/// The static field builds the singleton on first use of the class, and the private ctor loads
	/// the core services at that point; the empty Initialize only forces that to happen.
	/// </summary>
	private	static ServiceManager _ServiceManager = new ServiceManager();

	public static void Initialize() 
	{
	}
	private static void LoadCoreServices()
	{
		// update information for key services
		FileInfo exeInfo	= new	 FileInfo(Application.ExecutablePath);
		if (exeInfo == null) 
		{
			Console.WriteLine("Error locating exe...");
		}

		Console.WriteLine("Adding Configuration service....");
		// Type.GetType returns null if CoreLib cannot be resolved, and CreateInstance then throws.
		AddService((ILcdService)Activator.CreateInstance(Type.GetType("LcdStudio.Core.Services.ConfigurationService, CoreLib")));

		Console.WriteLine("Adding EventService ..."); 
		AddService((ILcdService)Activator.CreateInstance(Type.GetType("LcdStudio.Core.Services.EventService, CoreLib")));

		Console.WriteLine("Adding CoreService....");
		AddService((ILcdService)Activator.CreateInstance(Type.GetType("LcdStudio.Core.Services.CoreService, CoreLib")));

		Console.WriteLine("Adding PluginService service....");
		AddService((ILcdService)Activator.CreateInstance(Type.GetType("LcdStudio.Core.Services.PluginService, CoreLib")));

		 
	}
	
	/// <summary>
	/// Private so the only instance is the static one that loads the core services once.
	/// </summary>
	private ServiceManager()
	{
		Console.WriteLine("Service magager ctor");
		LoadCoreServices();
	}


	/// <summary>
	/// Unload and remove all services.
	/// </summary>
	/// <param name="reloadCore">Set to true if the core services should be loaded again.</param>
	public static void UnloadAllServices(bool reloadCore)
	{
		// we first want to get rid of the the plugins since they are suppossed to remove themselves from all
		// events they are subscribing to.
		ILcdService pluginSystem = (ILcdService)GetService(typeof(IPluginService));
		if (pluginSystem != null) 
		{
			pluginSystem.Unload();		
			ServiceTable.Remove( pluginSystem);
		}

		// Unloads in reverse order of adding, so a service goes before the ones it was built on.
		while(ServiceTable.Count != 0)
		{			
			ILcdService s = (ILcdService)ServiceTable[ServiceTable.Count-1];			
			Console.WriteLine("Unloading "+s.Description);
			// An exception from Unload is swallowed; the service is removed either way.
			try 
			{
				s.Unload();
			}
			catch	
			{}
			ServiceTable.Remove(s);	
		}
		if ( reloadCore) 
			LoadCoreServices();
	}

	public static ILcdService[] GetServices() {
		ILcdService[] s = new ILcdService[ServiceTable.Count];
		for(int i = 0; i< ServiceTable.Count; ++i)
			s[i] = (ILcdService)ServiceTable[i];
		return s;
	}
	
	/// <summary>
	/// Remove a service from LcdStudio and mark it for unload.
	/// </summary>
	/// <param name="service"></param>
	public static void RemoveService(ILcdService service)
	{
		// Contains compares instances, so only the registered instance itself is removed.
		if(ServiceTable.Contains(service))						
		{
			lock(ServiceTable)
			{
				service.Unload();	
				ServiceTable.Remove(service);	
			}
		}
		else throw new Exception("Unkown service");
	}	

	/// <summary>
	/// Add a lcdstudio service to the service manager.	
	/// </summary>
	/// <param name="service"></param>
	public static bool AddService(ILcdService service)
	{	
		// only allow one instance an instance of a certain type to be registered
		// this way we rid ourself of ambibuous service resolving on runtime
		if(GetService(service.GetType()) != null)
		{
			throw new LcdServiceException("This type is already registered with the service manager, you can only enlist types once");
		}			
		// Initialize runs before the service is added, so an exception there leaves the service
		// unregistered.
		service.Initialize();
		lock(ServiceTable)
			ServiceTable.Add(service);
		
		return true;
	}

	/// <summary>
	/// Returns the first service found with the name <c>serviceType</c>.
	/// </summary>
	/// <param name="serviceType"></param>
	public static object GetService(Type serviceType)
	{		
		lock(ServiceTable)
		{	
			foreach(object service in ServiceTable)
			{
				// if this is the type return service
				if(service.GetType() == serviceType) 
					return service;

				// if the service implements the interface we are looking for	
				foreach(Type t in service.GetType().GetInterfaces())
				{
					if (t == serviceType) 
						return service;
				}
			}
		}
		return null;
	}
}
}
