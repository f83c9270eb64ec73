// Stand-in for the driver wrapper assembly: S7DWNode, node control of the connected station
// (boot, operating state, memory mode, memory reset, show location, H-CPU states).
// Works on the simulated plant (S7DWPlant) instead of real devices.
using System;

namespace Siemens.Automation.OnlineAccess.S7DosWrapper
{
    public class S7DWNode
    {
        private readonly S7DWTrace m_Trace = new S7DWTrace();
        private readonly S7DWConn m_Conn;

        public S7DWNode()
        {
        }

        public S7DWNode(S7DWConn conn)
        {
            m_Conn = conn;
        }

        public S7DWResults Results { get; set; } = new S7DWResults();

        /// <summary>
        /// Checks that the connection names a local device and a remote station address.
        /// </summary>
        public int Boot(IntPtr hWnd, int objType, S7DWConn conn, bool pcTcloc, bool opHack)
        {
            m_Trace.Trace("S7DWNode::Boot()");
            Results.Clear();
            if (conn == null || string.IsNullOrEmpty(conn.Device))
            {
                Results.WrongDeviceName = true;
                return 20500;
            }
            if (conn.NodeAddress == null || conn.NodeAddress.RemStationAddress == null)
            {
                Results.InvalidParameters = true;
                return 20754;
            }
            return 0;
        }

        public int StartNode()
        {
            m_Trace.Trace("S7DWNode::StartNode()");
            return SetState(S7DWStation.STATE_RUN);
        }

        public int StopNode()
        {
            m_Trace.Trace("S7DWNode::StopNode()");
            return SetState(S7DWStation.STATE_STOP);
        }

        public int ResumeNode()
        {
            m_Trace.Trace("S7DWNode::ResumeNode()");
            return SetState(S7DWStation.STATE_RUN);
        }

        public int MemMode_Ram(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId)
        {
            m_Trace.Trace("S7DWNode::MemMode_Ram()");
            return Act(hWnd, dynMode, requestId, confirmId, s => s.MemoryMode = S7DWStation.MEMMODE_RAM);
        }

        public int MemMode_Eprom(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId)
        {
            m_Trace.Trace("S7DWNode::MemMode_Eprom()");
            return Act(hWnd, dynMode, requestId, confirmId, s => s.MemoryMode = S7DWStation.MEMMODE_EPROM);
        }

        /// <summary>
        /// Memory reset: the station loses its blocks and test contracts and stays in STOP.
        /// </summary>
        public int ClearRemoteMC(S7DWDebug dwDebug, IntPtr hWnd)
        {
            m_Trace.Trace("S7DWNode::ClearRemoteMC()");
            return Act(hWnd, 0, 0, 0, s =>
            {
                s.Blocks.Clear();
                s.TestContracts.Clear();
                s.DeletedTestContracts.Clear();
                s.OperatingState = S7DWStation.STATE_STOP;
            });
        }

        public int ShowLocation(IntPtr hWnd, bool noMsgHandler, ushort dynMode, uint requestId, ushort confirmId)
        {
            m_Trace.Trace("S7DWNode::ShowLocation()");
            return Act(hWnd, dynMode, requestId, confirmId, s => s.ShowLocationCount++);
        }

        public int StartHNode(short cpuId, ref byte state)
        {
            m_Trace.Trace("S7DWNode::StartHNode()");
            return SetHState(cpuId, S7DWStation.STATE_RUN, ref state);
        }

        public int StopHNode(short cpuId, ref byte state)
        {
            m_Trace.Trace("S7DWNode::StopHNode()");
            return SetHState(cpuId, S7DWStation.STATE_STOP, ref state);
        }

        private int SetState(byte state)
        {
            return Act(IntPtr.Zero, 0, 0, 0, s => s.OperatingState = state);
        }

        /// <summary>
        /// Sets the state of one CPU (id 0 or 1) of an H station and gives back what it holds.
        /// </summary>
        private int SetHState(short cpuId, byte newState, ref byte state)
        {
            if (cpuId < 0 || cpuId > 1)
            {
                Results.Clear();
                Results.InvalidParameters = true;
                return 20754;
            }
            int ret = Act(IntPtr.Zero, 0, 0, 0, s => s.HCpuStates[cpuId] = newState);
            if (ret == 0)
            {
                state = newState;
            }
            return ret;
        }

        /// <summary>
        /// Runs an action on the connected station under the plant lock; in dynamic mode 2 the
        /// (empty) result is kept and WM_USER posted.
        /// </summary>
        private int Act(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, Action<S7DWStation> action)
        {
            Results.Clear();
            S7DWStation station = S7DWStation.Of(m_Conn, Results);
            if (station == null)
            {
                return 20480;
            }
            lock (S7DWPlant.Sync)
            {
                action(station);
            }
            byte[] none = null;
            return S7DWStation.Reply(Results, hWnd, dynMode, requestId, confirmId, new byte[0], ref none);
        }
    }
}
