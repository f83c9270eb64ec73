using System;
using Siemens.Automation.OnlineAccess.OnlineInterface;

namespace Siemens.Automation.OnlineAccess.S7SDDnet
{
	/// <summary>
	/// Subjob of a connection to handle the items of one OamJob; S7TimerJob calls JobCenter on
	/// each poll.
	/// </summary>
	public class S7Job
	{
		readonly S7Conn		m_MyConn;		// connection the items are read through
		readonly IOamJob	m_OamJob;		// job whose items are processed
		volatile bool		m_Busy;			// set while JobCenter runs
		readonly S7Trace	m_Trace;

		/// <summary>
		/// Ctor
		/// </summary>
		/// <param name="connection">connection</param>
		/// <param name="oamJob">job with its items</param>
		public S7Job(S7Conn connection, IOamJob oamJob)
		{
			m_MyConn = connection;
			m_OamJob = oamJob;
			m_Trace = new S7Trace();
		}

		/// <summary>
		/// the OamJob handled by this subjob
		/// </summary>
		public IOamJob OamJob
		{
			get {return m_OamJob;}
		}

		/// <summary>
		/// true while the items are processed
		/// </summary>
		public bool Busy
		{
			get {return m_Busy;}
		}

		/// <summary>
		/// Runs every item of the job through the connection's variables
		/// </summary>
		/// <param name="overrunCount">number of polls that found the job busy</param>
		public void JobCenter(int overrunCount)
		{
			m_Trace.Trace("S7Job::JobCenter()", overrunCount);
			if (m_OamJob == null || m_OamJob.Items == null)
			{
				return;
			}
			m_Busy = true;
			try
			{
				foreach (IOamControlVariables item in m_OamJob.Items)
				{
					m_MyConn.Variables.ProcessJobItem(item, DateTime.UtcNow);
				}
			}
			finally
			{
				m_Busy = false;
			}
		}
	}
}
