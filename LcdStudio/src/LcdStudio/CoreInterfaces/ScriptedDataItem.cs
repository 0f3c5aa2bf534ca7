/*
 * Defines a computed data item whose value comes from the subclass's eval, which reruns whenever
 * an item it reads changes. The constructor registers the variable and runs eval once with logging
 * on, so every key eval requests through GetData is recorded in _NeededItems. SubScribe then moves
 * each recorded key whose item already exists into _SubscribedItems and hooks that item's change
 * event. Events for new and removed items move keys between the two lists. Dispose removes the
 * subscriptions and unregisters the variable.
 */
using LcdStudio.CoreInterfaces;
using System.Collections.Specialized;
using System;
namespace LcdStudio.CoreInterfaces
{
	public abstract class ScriptedDataItem : IDisposable
	{
		private StringCollection _SubscribedItems = new StringCollection();
		private StringCollection _NeededItems = new StringCollection();

		string _key;
		bool _log;

		public string key
		{
			get { return _key;}
			set	{	_key = value;}
		}

		public ScriptedDataItem(string Key, string TreeNode)
		{
			_key = Key;
			_log = true;

			IDataService data = (IDataService)ServiceManager.GetService(typeof(IDataService));
			data.RegisterVariable(Key,TreeNode);

			// Dependencies are recorded only during this first eval, so a key that eval reaches
			// only on a later branch is not added to the needed list.
			data.SetValue(_key,eval());		// set a default value
			_log = false;					// disable the logging

			SubScribe();

			// Subscribe to NewData and RemoveData events

			IEventService events = (IEventService)ServiceManager.GetService(typeof(IEventService));
			events.SubscribeEvent(typeof(NewDataItemEvent),new EventCallback(NewData));
			events.SubscribeEvent(typeof(RemoveDataItemEvent),new EventCallback(RemoveData));
		}
		protected object GetData(string key)
		{
			// A self-reference returns a marker string instead of recursing, and an unknown key
			// also yields a string rather than null.
			if (key == _key)
				return "(Cannot do recursive calls)";

			if (_log && !_NeededItems.Contains(key))
				_NeededItems.Add(key);

			IDataService data = (IDataService)ServiceManager.GetService(typeof(IDataService));
			LcdDataItem item = data.GetValue(key);
			if (item!=null)
				return(item.Value);
			return "(Unknown key)";

		}

		// the eval function will return the result as an object
		// GetData("Variable") should be used to fetch data from the collector
		// Note: this function may not throw exceptions
		protected abstract object eval();

		private void OnItemChange(LcdDataItem item)
		{
			IDataService data = (IDataService)ServiceManager.GetService(typeof(IDataService));
			if (data!=null) 
			{
				try {
					object txt = eval();
					data.SetValue(_key,txt);
				}
				catch (Exception e)
				{
					System.Console.WriteLine(e.ToString());
				}
			}	
		}


		private void SubScribe() 
		{
			IDataService data = (IDataService)ServiceManager.GetService(typeof(IDataService));

			// Walking backwards lets RemoveAt drop satisfied keys without skipping the next entry.
			for (int i = _NeededItems.Count - 1; i >= 0; i--) 
			{
				LcdDataItem item = data.GetItem(_NeededItems[i]);
				if (item!=null)
				{
					_NeededItems.RemoveAt(i);
					OnItemChange(null);				// make sure we get an update

					item.OnDataChanged+=new DataChanged(OnItemChange);
					_SubscribedItems.Add(item.Key);
					OnItemChange(null);				// force an eval
				}
			}
		}


		private void RemoveData(CoreEvent e)
		{
			RemoveDataItemEvent rm = (RemoveDataItemEvent)e;
			if (_SubscribedItems.Contains(rm.Key))
			{
				_SubscribedItems.Remove(rm.Key);
				// The key goes back on the needed list, so a later NewDataItemEvent re-subscribes
				// it once an item with that key exists again.
				_NeededItems.Add(rm.Key);
				OnItemChange(null);				// force an eval
			}
		}

		private void NewData(CoreEvent e)
		{
			SubScribe();
		}
		public void Dispose() 
		{	
			try {
				IEventService events = (IEventService)ServiceManager.GetService(typeof(IEventService));
				events.UnsubscribeEvent(typeof(NewDataItemEvent),new EventCallback(NewData));
				events.UnsubscribeEvent(typeof(RemoveDataItemEvent),new EventCallback(RemoveData));
				
				IDataService data = (IDataService)ServiceManager.GetService(typeof(IDataService));
				for (int i = _SubscribedItems.Count - 1; i >= 0; i-- )
				{
					LcdDataItem item = data.GetItem(_SubscribedItems[i]);
					if (item!=null)
					{
						System.Console.WriteLine("Unsubscribing :" + item.Key);
						item.OnDataChanged-=new DataChanged(OnItemChange);
						_SubscribedItems.Remove(item.Key);
					}
				}
				data.UnregisterVariable(_key);
			}
			catch
			{
			}
			
				
		}

	}
}
