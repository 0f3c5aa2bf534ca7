/*
 * Runs each added dispatch on the thread pool once its time of execution has come, and drops it
 * once it has finished; it runs from Initialize until Unload.
 */
using System;
using System.Collections;
using System.Threading;
using LcdStudio.CoreInterfaces;

namespace LcdStudio.Core.Services
{
	public class DispatchService : AbstractLcdStudioService, IDispatchService
	{
		private ArrayList _Queue = new ArrayList();
		private Timer _Timer;

		public void Add(Dispatch dispatch)
		{
			lock (_Queue)
			{
				_Queue.Add(dispatch);
			}
		}

		public override void Initialize()
		{
			_Timer = new Timer(new TimerCallback(Tick), null, 20, 20);
		}

		private void Tick(object state)
		{
			lock (_Queue)
			{
				for (int i = _Queue.Count - 1; i >= 0; i--)
				{
					Dispatch dispatch = (Dispatch)_Queue[i];
					if (dispatch.CurrentState == DispatchState.Finished)
						_Queue.RemoveAt(i);
					else if (dispatch.CurrentState == DispatchState.Waiting && dispatch.TimeOfExecution <= DateTime.Now)
					{
						dispatch.SetExecuteFlag();
						ThreadPool.QueueUserWorkItem(new WaitCallback(dispatch.Execute));
					}
				}
			}
		}

		public override void Unload()
		{
			_Timer.Dispose();
			lock (_Queue)
			{
				_Queue.Clear();
			}
		}
	}
}
