/*
 * Holds the program's data items by key. Registering posts a NewDataItemEvent and removing a
 * RemoveDataItemEvent; SetValue sets an item's value and tells its subscribers.
 */
using System;
using System.Collections;
using System.Threading;
using LcdStudio.CoreInterfaces;

namespace LcdStudio.Core.Data
{
	/// <summary>
	/// Items are keyed by Key; registering an existing key replaces the item and posts a further
	/// NewDataItemEvent.
	/// </summary>
	public class DataService : AbstractLcdStudioService, IDataService
	{
		/// <summary>
		/// The synchronized wrapper covers single reads and writes; enumeration is guarded
		/// separately in Keys.
		/// </summary>
		private Hashtable _Items = Hashtable.Synchronized(new Hashtable());
		private int _LastGroup = 0;

		public ICollection Keys
		{
			get
			{
				lock (_Items.SyncRoot)
				{
					// A snapshot lets callers such as UnRegisterGroup remove items while walking
					// through it.
					return new ArrayList(_Items.Keys);
				}
			}
		}

		public LcdDataItem GetItem(string key)
		{
			if (key == null)
				return null;
			return (LcdDataItem)_Items[key];
		}

		public int RegisterGroup()
		{
			// Interlocked keeps concurrent callers from getting the same id; the first id is 1.
			return Interlocked.Increment(ref _LastGroup);
		}

		public void UnRegisterGroup(int GroupID)
		{
			foreach (string key in Keys)
			{
				LcdDataItem item = GetItem(key);
				// The item may already be gone since the snapshot was taken, so a missing item is
				// skipped.
				if (item != null && item.Group == GroupID)
					UnregisterVariable(key);
			}
		}

		public void UnregisterVariable(string key)
		{
			// An unknown key returns without posting any event.
			if (GetItem(key) == null)
				return;
			_Items.Remove(key);
			PostEvent(new RemoveDataItemEvent(this, key));
		}

		public void RegisterVariable(string key, string treeNode)
		{
			RegisterItem(new LcdDataItem(key, treeNode));
		}

		public void RegisterVariable(string key, string treeNode, Type preferredRenderer)
		{
			RegisterItem(new LcdDataItem(-1, key, treeNode, preferredRenderer));
		}

		public void RegisterVariable(string key, string treeNode, double min, double max)
		{
			RegisterItem(new LcdDataItem(key, treeNode, min, max));
		}

		public void RegisterVariable(int group, string key, string treeNode)
		{
			RegisterItem(new LcdDataItem(group, key, treeNode));
		}

		public void RegisterVariable(int group, string key, string treeNode, Type preferredRenderer)
		{
			RegisterItem(new LcdDataItem(group, key, treeNode, preferredRenderer));
		}

		public void RegisterVariable(int group, string key, string treeNode, double min, double max)
		{
			RegisterItem(new LcdDataItem(group, key, treeNode, min, max));
		}

		public void RegisterItem(LcdDataItem item)
		{
			_Items[item.Key] = item;
			PostEvent(new NewDataItemEvent(this, item.Key));
		}

		/// <summary>
		/// A copy of the item; changing it changes nothing in the service.
		/// </summary>
		public LcdDataItem GetValue(string key)
		{
			LcdDataItem item = GetItem(key);
			if (item == null)
				return null;
			LcdDataItem copy;
			// Limits are copied only when the item has them.
			if (item.HasMinMax)
				copy = new LcdDataItem(item.Group, item.Key, item.TreeNode, item.PreferredRenderer, item.min, item.max);
			else
				copy = new LcdDataItem(item.Group, item.Key, item.TreeNode, item.PreferredRenderer);
			copy.Value = item.Value;
			copy.LastUsed = item.LastUsed;
			return copy;
		}

		public void SetValue(string key, object value)
		{
			LcdDataItem item = GetItem(key);
			// An unknown key is ignored; no item is created.
			if (item == null)
				return;
			item.Value = value;
			// The value is stored before subscribers are told, so they read the new one.
			item.TriggerDataChanged();
		}

		public DateTime LastUsed(string key)
		{
			LcdDataItem item = GetItem(key);
			if (item == null)
				return DateTime.MinValue;
			return item.LastUsed;
		}

		public override void Unload()
		{
			// Clears all items without posting RemoveDataItemEvent for them.
			_Items.Clear();
		}

		private static void PostEvent(CoreEvent e)
		{
			IEventService events = (IEventService)ServiceManager.GetService(typeof(IEventService));
			// Without an event service, the event is dropped.
			if (events != null)
				events.PostEvent(e);
		}
	}
}
