using System;
using System.Threading;
using Siemens.Automation.OnlineAccess.OnlineInterface;

namespace Siemens.Automation.OnlineAccess.S7SDDnet
{
	/// <summary>
	/// Manages all timer jobs for one connection; 
	/// takes priority job calls into account and attends the job busy situation
	/// </summary>
	public class S7TimerJob : IDisposable
	{
		/// <summary>
		/// Shared by every job on this connection; also serves as the sender of the native data
		/// layer calls made by this timer job.
		/// </summary>
		readonly S7Conn 			 m_MyConn;				// connection for all jobs
		/// <summary>
		/// Null until CreateTimer succeeds, and set back to null by Dispose, so every timer access
		/// checks it first.
		/// </summary>
		Timer						 m_Timer;				// one timer for all jobs with a common poll interval
		/// <summary>
		/// Written with Interlocked but read plainly when passed to JobCenter; incremented each
		/// time a tick finds the job still busy.
		/// </summary>
		int 						 m_OverrunCount;		// counter for job overrun  
		/// <summary>
		/// Raw value as given to the constructor; PollTime substitutes a default for small values,
		/// while Restart uses this raw value.
		/// </summary>
		uint 						 m_PollTime;			// callback interval for timer, identical for all jobs

		readonly S7Job				 m_Job;					// subjob of connection to handle OAMJob OAMItems
		/// <summary>
		/// Compared in OnAsyncTimerEnd so that EndInvoke runs only for a result other than the one
		/// stored here.
		/// </summary>
		IAsyncResult			 	 m_AsyncResultPollJob;	// async handle in case of callback by Dll
		/// <summary>
		/// Passed as the timer state object, so OnTimer receives this instance as its source.
		/// </summary>
		S7TimerJob				 	 m_Handler;		        // This object

		bool 					 	 m_Disposed;
		readonly S7Trace				 	 m_Trace;
		/// <summary>
		/// Dispose sets this to null; OnAsyncTimerEnd treats null as the disposed signal.
		/// </summary>
		object 					 	 m_AsyncTimerLock;
		/// <summary>
		/// Serialises Dispose, OnTimer and OnAsyncJobStart, so a tick never runs while the timer is
		/// being torn down.
		/// </summary>
		object 					 	 m_TimerLock;			//object locks synchronizes all OnlinePolls/OnlineChanges in connection

		public S7Job				     Job
		{
			get {return m_Job;}
		}

		public int 					     PollTime
		{
			get 
			{ 
				// Values under 20 ms give 2000 ms. CreateTimer already rejects anything under 100,
				// so this only matters for callers reading PollTime directly.
				if (m_PollTime < 20) 		// default 2 sec
				{
					return 2000;
				}
				return (int) m_PollTime;
			}
		}

		public IAsyncResult			     TimerIar
		{
			get 
			{ 
				return m_AsyncResultPollJob;
			}
			set 
			{ 
				m_AsyncResultPollJob = value;
			}
		}

		/// <summary>
		/// S7TimerJob with empty constructor
		/// </summary>
		public S7TimerJob(){/* dummy, do not use*/}

		/// <summary>
		/// S7TimerJob with self specific connection and job
		/// </summary>
		/// <param name="Connection">connection</param>
		/// <param name="job">job</param>
		/// <param name="pollTime">time to poll in ms</param>
		public S7TimerJob(S7Conn Connection, S7Job job, uint pollTime)
		{
			m_MyConn = Connection;
			m_PollTime = pollTime;
			m_Job = job;
			m_AsyncResultPollJob= null;
			m_Handler = this;
			m_Trace = new S7Trace();

			m_AsyncTimerLock = new Object();
			m_Disposed = false;
			m_OverrunCount = 0;
			m_Timer = null;
			m_TimerLock = new Object();
		}

		/// <summary>
		///  Dispose own object
		/// </summary>
		public void Dispose()
		{
			// Taken so that Dispose cannot interleave with a running OnTimer or OnAsyncJobStart.
			lock(m_TimerLock)
			{
				if(!m_Disposed)
				{
					if (m_Timer != null)
					{
						m_Timer.Dispose();
						m_Timer = null;
					}
					// Nulling this makes later OnAsyncTimerEnd calls return early.
					m_AsyncTimerLock = null;
				}
				// Set even on repeat calls, so Dispose can be called more than once without error.
				m_Disposed = true;
				GC.SuppressFinalize(this);
			}
		}

		/// <summary>
		/// Create and start self timer
		/// </summary>
		/// <returns>0 or error code</returns>
		public int CreateTimer()
		{
			// Validation runs only on first creation; a later call just restarts the timer with
			// the stored poll time.
			if(m_Timer == null) // no timer yet, create a new one 
			{

				// For example, 50 ms is rejected here rather than polling the controller faster
				// than 100 ms.
				if (m_PollTime < 100)  // minimal 100 ms
				{
					return  (int)OamInternalErrorCode.InvalidParameterData;
				}
				if (m_Job == null) // case of job==null is not assigned (no break, just ignoring the job)
				{
					return (int)OamInternalErrorCode.InvalidParameterData;
				}
				if (m_Job.OamJob == null)
				{
					return (int)OamInternalErrorCode.MissingJob;
				}

				TimerCallback tc = new TimerCallback(OnTimer);
				// A due time of 0 fires the first poll at once; later ticks follow every PollTime
				// ms.
				m_Timer = new Timer(tc, m_Handler,0 ,this.PollTime);
			} 
			else  // restart with new poll time delay, no new timer object needed
			{
				Restart();
			}

			return 0;
		}

		/// <summary>
		/// Resets the timer delay to infinity (stops the timer)
		/// </summary>
		public void Stop()
		{
			m_Trace.Trace("S7TimerJob::Stop");
			try
			{
				if (m_Timer != null)
				{
					m_Trace.Trace("S7TimerJob::Stop: Set Polltime to Infinity");
					// Infinite for both due time and period pauses the timer without disposing it,
					// so Restart can resume it.
					m_Timer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
				}
			}
				//if timer is already disposed do NOTHING
			catch(System.ObjectDisposedException)
			{
				m_Trace.Trace("S7TimerJob::Stop m_Timer is already Disposed()");
			}
		}

		public void OnTimer(Object source)
		{
			// Timer callbacks can overlap when a poll takes longer than the period; this lock
			// makes them run one at a time.
			lock(m_TimerLock)
			{
				if(m_Disposed)		// don't work in dispose state
				{
					return;
				}

				if (Job == null || Job.OamJob == null)
				{
					Stop();
					return;
				}

				// Cancel timer for all other job states
				if (Job.OamJob.State != (OamJobState)13 && Job.OamJob.State != (OamJobState)14 && 
					(Job.OamJob.Flags & (OamJobFlags)1) == 0)
				{
					Stop();
					return;
				}

				// Do only if not busy
				if (Job.Busy) 
				{
					Interlocked.Increment(ref m_OverrunCount);
				}
				else
				{
					Job.JobCenter(m_OverrunCount);
				}

				//By command RequestSynch, now all OnlineChanges are received, so fire event only one(!) time 
				//with PostMsg, which can executed any time.
				//If no Busy then ProcessMessages() got executed and OnlineChange was fired.

				if (!Job.Busy && Job != null && Job.OamJob != null && Job.OamJob.Items != null) 
				{
					Job.OamJob.Items.OamPostQueueSynchronize();
				}
			}
		}

		public void OnAsyncJobStart(IAsyncResult iar)
		{
			lock(m_TimerLock)
			{
				if(m_Disposed)		// don't work in dispose state
				{
					return;
				}

				// Do only if not busy
				if (Job != null)
				{
					if (Job.Busy) 
					{
						Interlocked.Increment(ref m_OverrunCount);
					}
					else
					{
						Job.JobCenter(m_OverrunCount);
					}
				}

				//By command RequestSynch, now all OnlineChanges are received, so fire event only one(!) time 
				//with PostMsg, which can executed any time.
				//If no Busy then ProcessMessages() got executed and OnlineChange was fired.
				if (Job != null && !Job.Busy && Job.OamJob != null && Job.OamJob.Items != null) 
				{
					Job.OamJob.Items.OamPostQueueSynchronize();
				}
			}
		}

		public void OnAsyncTimerEnd(IAsyncResult iar)
		{
			//Check if we already disposed or not to modify the bool flags and gui elements
			object asyncTimerLock;
			lock(m_TimerLock)
			{
				// Checking under m_TimerLock means no new wait starts after Dispose has cleared
				// the lock object; the local copy stays valid when Dispose clears it later.
				asyncTimerLock = m_AsyncTimerLock;
				if(asyncTimerLock == null)
				{
					return;
				}
			}
			//For a faster response to the poll we are using TryEnter and checking if a callback is already in progress
			if(!System.Threading.Monitor.TryEnter(asyncTimerLock,6000))
			{
				return ;
			}
			try
			{
				if(!m_Disposed && (m_AsyncResultPollJob != iar) ) // check for missed async calls
				{
					AsyncCallback asCallback = iar.AsyncState as AsyncCallback;

					if (asCallback != null)
					{
						// Cleared before EndInvoke, so a re-entrant completion does not see the old
						// handle.
						m_AsyncResultPollJob = null;
						asCallback.EndInvoke(iar);
					}
 
				}
			}
			finally
			{
				// Released also when EndInvoke throws.
				System.Threading.Monitor.Exit(asyncTimerLock);
			}
		}

		/// <summary>
		/// Reset Overrun counter to 0
		/// </summary>
		public void ResetOverrun() 
		{
			// Interlocked so a reset cannot tear against a concurrent increment from OnTimer.
			Interlocked.Exchange(ref m_OverrunCount, 0);
		}

		/// <summary>
		/// Restart existing timer 
		/// </summary>
		public void Restart()
		{
			m_Trace.Trace("S7TimerJob::Restart");
			try {
				if (m_Timer !=null)
				{
					m_Trace.Trace("S7TimerJob::Restart: Change Timer to Polltime again");
					// Due time 0 makes the restarted timer poll at once, as CreateTimer does.
					m_Timer.Change(0, m_PollTime);
				}
		    }
				//if timer is already disposed do NOTHING
			catch(System.ObjectDisposedException)
			{
				m_Trace.Trace("S7TimerJob::Restart m_Timer is already Disposed()");
			}
		}
	}
}
