/*
 * Holds the sender and optional EventArgs that every event type carries through the event service;
 * both are fixed at construction and read-only afterwards.
 */
using System;

namespace LcdStudio.CoreInterfaces
{

	/// <summary>
	/// Baseclass For all core events
	/// </summary>
	public abstract class CoreEvent
	{
		private object _sender;
		private System.EventArgs _args;

		protected CoreEvent(object sender, System.EventArgs eventArgs)
		{
			_sender = sender;
			_args = eventArgs;
		}

		public object Sender { get { return _sender;}}
		public System.EventArgs Args { get { return _args;}}
	}
}
