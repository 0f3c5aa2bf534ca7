using System;
using LcdStudio.CoreInterfaces;

namespace LcdStudio.CoreInterfaces
{
/// <summary>
/// Posted when <see cref="IDataService"/> adds an LcdDataItem to its collection.
/// </summary>
public class NewDataItemEvent:CoreEvent
{
    /// <summary>
    /// Ctor
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="key"></param>
	public NewDataItemEvent(object sender,string key):base(sender,null)
	{
		_key=key;
	}
	
	private string _key;
    /// <summary>
    /// New dataitems hot key IPC address.
    /// </summary>
	public string Key
	{
		get {return _key;}
	}

}


/// <summary>
/// Posted when <see cref="IDataService"/> removes a <see cref="LcdDataItem"/> from its collection.
/// </summary>
public class RemoveDataItemEvent:NewDataItemEvent
{
	public RemoveDataItemEvent(object sender,string key):base(sender,key)
	{}
}


/// <summary>
/// A callback scheduled for a point in time, passed to IDispatchService.Add with an optional state
/// object.
/// </summary>
public class Dispatch {
	/// <summary>
	/// Execute the dispatch when this date is reached.
	/// </summary>
	private DateTime _TimeOfExecution;

	/// <summary>
	/// The dispatch can have on of the following states,Waiting to clock run out, Executing, the dispatch is either beeing executed currently or has 
	/// finished executing. When the dispatch has finished it is removed from the dispatchmanager.
	/// </summary>
	private DispatchState _CurrentState; 

	public DispatchState CurrentState
	{
		get { return _CurrentState;}
	}

	/// <summary>
	/// Time of the planned execution.
	/// </summary>
	public DateTime TimeOfExecution
	{
		get { return _TimeOfExecution;}
	}

	/// <summary>
	/// Start a new event do this in a time span from now
	/// </summary>
	/// <param name="Span">Delay that should be waited</param>
	/// <param name="callback"></param>
	public Dispatch(TimeSpan Span,DispatchCallback callback,object state)
	{
		// The execution time is fixed when the object is built, not when it is added.
		_TimeOfExecution = DateTime.Now.Add(Span);
		_Callback = callback;
		_State = state;
	}
	
	/// <summary>
	/// Do the event at this exact time
	/// </summary>
	/// <param name="TimeOfExecution"></param>
	/// <param name="callback"></param>
	public Dispatch(DateTime TimeOfExecution,DispatchCallback callback,object state)
	{
		_TimeOfExecution = TimeOfExecution;
		_Callback = callback;
		_State = state;
	}
	
	/// <summary>
	/// Start an new event
	/// </summary>
	/// <param name="Milliseconds">Number of milliseconds from now to execution time.</param>
	/// <param name="callback"></param>
	public Dispatch(long Milliseconds,DispatchCallback callback,object state)
	{		
		_TimeOfExecution = DateTime.Now.AddMilliseconds(Milliseconds);
		_Callback = callback;
		_State = state;
	}

	/// <summary>
	/// Do the event after this time span from now
	/// </summary>
	/// <param name="Span"></param>
	/// <param name="callback"></param>
	public Dispatch(TimeSpan Span,DispatchCallback callback)
	{
		_TimeOfExecution = DateTime.Now.Add(Span);
		_Callback = callback;
		_State = null;
	}

	/// <summary>
	/// Do the event at this exact time
	/// </summary>
	/// <param name="TimeOfExecution"></param>
	/// <param name="callback"></param>
	public Dispatch(DateTime TimeOfExecution,DispatchCallback callback)
	{
		_TimeOfExecution = TimeOfExecution;
		_Callback = callback;
		_State = null;
	}

	/// <summary>
	/// Do the event after this number of milliseconds from now
	/// </summary>
	/// <param name="Milliseconds"></param>
	/// <param name="callback"></param>
	public Dispatch(long Milliseconds,DispatchCallback callback)
	{
		_TimeOfExecution = DateTime.Now.AddMilliseconds(Milliseconds);
		_Callback = callback;
		_State = null;
	}
	
	private DispatchCallback _Callback = null;
	/// <summary>
	/// State passed to the execution method.
	/// </summary>
	private object _State = null;
	
	/// <summary>
	/// Update the state to indicate that this dispatch is being executed.
	/// </summary>
	public void SetExecuteFlag()
	{
		_CurrentState = DispatchState.Executing;
	}

	/// <summary>
	/// The argument o is ignored; the callback gets the state given to the ctor.
	/// </summary>
	public void Execute(object o )
	{
		try 
		{	
			// Exceptions are logged to the console and never reach the caller, and the state
			// always ends as Finished.
			_Callback(_State);
		}
		catch(Exception e)	
		{
			Console.WriteLine("Error during dispatch :" + e.ToString());
		}
		finally 
		{
			_CurrentState = DispatchState.Finished;
		}
	}
}

public class RegisteredDock
{
	public Type Winform;

	public Guid Guid;

	public RegisteredDock(Type winform, Guid guid	)
	{
		this.Winform = winform;
		this.Guid			= guid;
	}
}
}
