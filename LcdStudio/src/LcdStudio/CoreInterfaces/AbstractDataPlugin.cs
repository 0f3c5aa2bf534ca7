/*
 * Runs a data plugin on the dispatch service. Initialize queues DelayedInitalize with a delay of
 * 150; it registers the plugin's data items and queues the first update with delay 0. Each update
 * then reschedules itself UpdateInterval milliseconds after it finishes. Running is reset while an
 * update runs, so Unload can wait for it before releasing the data group. The group number is
 * taken from the data service on the first read of Group.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using System.Threading;

namespace LcdStudio.CoreInterfaces
{
	public abstract class AbstractDataPlugin : AbstractPlugin
	{
		/// <summary>
		/// -1 means no group has been registered yet; Unload releases a group only if Group has
		/// been read at least once.
		/// </summary>
		int _Group = -1;
		public AbstractDataPlugin()
		{}

		public abstract void RegisterData(IDataService ds);
		public abstract void UpdateData(IDataService ds);

		private int _UpdateInterval =60000;
		public int UpdateInterval
		{
			get { return _UpdateInterval;}
			set { _UpdateInterval = value;}
		}
		public int Group
		{
			get
			{
				if (_Group== -1)
				{
					IDataService data = (IDataService)ServiceManager.GetService(typeof(IDataService));

					_Group = data.RegisterGroup();
				}
				return _Group;
			}
		}
		
		private ManualResetEvent Running = new ManualResetEvent(true);
		bool bRunning = true;
		// Default Interval 60 Second

		private void UpdatePooled(object o)
		{
			// Once Unload clears bRunning the chain ends here, because this early return skips the
			// finally block that would queue the next call.
			lock (Running)
			{
				if (!bRunning)
					return;

				Running.Reset();
			}
			try {
				IDataService data = (IDataService)ServiceManager.GetService(typeof(IDataService));
				UpdateData(data);
			}
			catch (Exception e)
			{
				Console.WriteLine("Update Pooled Error:" + e.ToString());
			}
			finally
			{
				IDispatchService disp = (IDispatchService)ServiceManager.GetService(typeof(IDispatchService));

				// Set runs before rescheduling, so an Unload waiting on Running is released even
				// when UpdateData threw; a failed update is only logged and the schedule
				// continues.
				Running.Set();
				if (disp!=null)
				{
					disp.Add(new Dispatch(_UpdateInterval,new DispatchCallback(UpdatePooled)));
				}
			}
		}
		private void DelayedInitalize(object param)
		{
			IDataService data = (IDataService)ServiceManager.GetService(typeof(IDataService));
			RegisterData(data);

			IDispatchService disp = (IDispatchService)ServiceManager.GetService(typeof(IDispatchService));
			if (disp!=null)
			{
				disp.Add(new Dispatch(0,new DispatchCallback(UpdatePooled)));
			}
		}

		public override void Initialize(XmlNode configNode)
		{
			base.Initialize(configNode);
			IDispatchService disp = (IDispatchService)ServiceManager.GetService(typeof(IDispatchService));
			if (disp!=null)
			{
				disp.Add(new Dispatch(150,new DispatchCallback(DelayedInitalize)));
			}
		}
		public override void Unload(XmlNode configNode)
		{
			lock (Running)
				bRunning=false;
			// Waits at most 4000 ms for an update in progress; after that the group is released
			// regardless.
			Running.WaitOne(4000,true);
			IDataService data = (IDataService)ServiceManager.GetService(typeof(IDataService));
			if (data!=null && _Group!=-1)
			{
				data.UnRegisterGroup(_Group);
			}
			base.Unload (configNode);
		}
	}
}
