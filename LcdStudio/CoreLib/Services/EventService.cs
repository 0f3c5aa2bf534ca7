/*
 * Delivers each posted event, on the posting thread, to the callbacks subscribed to its exact type.
 */
using System;
using System.Collections;
using LcdStudio.CoreInterfaces;

namespace LcdStudio.Core.Services
{
	public class EventService : AbstractLcdStudioService, IEventService
	{
		private Hashtable _Callbacks = new Hashtable();

		public void PostEvent(CoreEvent data)
		{
			EventCallback callbacks;
			lock (_Callbacks)
			{
				callbacks = (EventCallback)_Callbacks[data.GetType()];
			}
			if (callbacks != null)
				callbacks(data);
		}

		public void SubscribeEvent(Type messageType, EventCallback callback)
		{
			lock (_Callbacks)
			{
				_Callbacks[messageType] = Delegate.Combine((Delegate)_Callbacks[messageType], callback);
			}
		}

		/// <summary>
		/// Removes an equal delegate: the same method on the same object.
		/// </summary>
		public void UnsubscribeEvent(Type messageType, EventCallback callback)
		{
			lock (_Callbacks)
			{
				_Callbacks[messageType] = Delegate.Remove((Delegate)_Callbacks[messageType], callback);
			}
		}

		public override void Unload()
		{
			lock (_Callbacks)
			{
				_Callbacks.Clear();
			}
		}
	}
}
