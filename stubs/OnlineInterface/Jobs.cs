// Stand-in for the callers' interface assembly: plain job classes (a job, its item collection,
// a job item, its client info and events) that a caller hands to S7Job and S7TimerJob.
using System;
using System.Collections.Generic;

namespace Siemens.Automation.OnlineAccess.OnlineInterface
{
    /// <summary>
    /// Reads the variable of a job item; returns 0 or an error code.
    /// </summary>
    public delegate int OamJobItemReader(out byte[] result);

    /// <summary>
    /// Handler of a poll or change event.
    /// </summary>
    public delegate void OamInfoEventHandler(OamCallbackMessage msg, int error, byte[] result, object sender);

    public class OamJob : IOamJob
    {
        public OamJobState State { get; set; }
        public OamJobFlags Flags { get; set; }
        public OamJobItems Items { get; } = new OamJobItems();
        IOamJobItems IOamJob.Items { get { return Items; } }
    }

    public class OamJobItems : List<IOamControlVariables>, IOamJobItems
    {
        /// <summary>
        /// Number of queue synchronizations requested after a poll.
        /// </summary>
        public int SynchronizeCount { get; private set; }

        public void OamPostQueueSynchronize()
        {
            SynchronizeCount++;
        }
    }

    public class OamInfoEvent : IOamInfoEvent, IOamInfoEventInternal
    {
        public OamInfoEventHandler Handler { get; set; }
        Delegate IOamInfoEvent.Handler { get { return Handler; } }

        public void Fire(OamCallbackMessage msg, int error, int detail, byte[] result, DateTime startTime, TimeSpan duration, object sender, object tag, OamEventFlags flags)
        {
            OamInfoEventHandler handler = Handler;
            if (handler != null)
            {
                handler(msg, error, result, sender);
            }
        }
    }

    public class OamClientInfo : IOamClientInfo
    {
        public OamInfoEvent OnlinePoll { get; } = new OamInfoEvent();
        public OamInfoEvent OnlineChange { get; } = new OamInfoEvent();
        IOamInfoEvent IOamClientInfo.OnlinePoll { get { return OnlinePoll; } }
        IOamInfoEvent IOamClientInfo.OnlineChange { get { return OnlineChange; } }
    }

    public class OamJobItem : IOamControlVariables, IOamJobItemBase
    {
        private bool m_HasLast;
        private int m_LastError;
        private byte[] m_LastResult;

        public OamClientInfo ClientInfo { get; } = new OamClientInfo();
        IOamClientInfo IOamControlVariables.ClientInfo { get { return ClientInfo; } }

        /// <summary>
        /// Reads the item's variable; set by the caller.
        /// </summary>
        public OamJobItemReader Reader { get; set; }

        public int ExecuteJobItem(out byte[] result)
        {
            return Reader(out result);
        }

        /// <summary>
        /// True when error or result differ from the previous call's (or on the first call).
        /// </summary>
        public bool HasChanged(int error, byte[] result)
        {
            bool same = m_HasLast && error == m_LastError && (result == null ? m_LastResult == null
                : m_LastResult != null && ((ReadOnlySpan<byte>) result).SequenceEqual(m_LastResult));
            m_HasLast = true;
            m_LastError = error;
            m_LastResult = result == null ? null : (byte[]) result.Clone();
            return !same;
        }
    }
}
