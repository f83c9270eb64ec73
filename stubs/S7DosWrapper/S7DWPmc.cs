// Stand-in for the driver wrapper assembly: S7DWPmc, the PMC messages of the connected station.
// Works on the simulated plant (S7DWPlant) instead of real devices.
using System;
using System.Collections.Generic;

namespace Siemens.Automation.OnlineAccess.S7DosWrapper
{
    /// <summary>
    /// Message ids in requests are u32 big-endian, 4 bytes each; results give one state byte per
    /// id asked (bit 0 on, bit 1 acknowledged). Alarm groups are one byte each.
    /// </summary>
    public class S7DWPmc
    {
        private readonly S7DWTrace m_Trace = new S7DWTrace();
        private readonly S7DWResults m_Results = new S7DWResults();
        private readonly S7DWConn m_Conn;

        public S7DWPmc()
        {
        }

        public S7DWPmc(S7DWConn conn)
        {
            m_Conn = conn;
        }

        /// <summary>
        /// Reports the state of the message ids in the request.
        /// </summary>
        public int PmcUpdate(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, byte[] requestBuffer, ref byte[] resultBuffer)
        {
            m_Trace.Trace("S7DWPmc::PmcUpdate()");
            return Messages(hWnd, dynMode, requestId, confirmId, Ids(requestBuffer), 2, ref resultBuffer);
        }

        /// <summary>
        /// Registers the user for the alarm groups in the request; the result gives per group
        /// asked the number of users now registered for it.
        /// </summary>
        public int PmcMsgMode(IntPtr hWnd, string userName, ushort dynMode, uint requestId, ushort confirmId, byte[] requestBuffer, ref byte[] resultBuffer)
        {
            m_Trace.Trace("S7DWPmc::PmcMsgMode()");
            m_Results.Clear();
            S7DWStation station = S7DWStation.Of(m_Conn, m_Results);
            if (station == null)
            {
                return 20480;
            }
            if (string.IsNullOrEmpty(userName) || requestBuffer == null || requestBuffer.Length == 0)
            {
                m_Results.InvalidParameters = true;
                return 20754;
            }
            byte[] result = new byte[requestBuffer.Length];
            lock (S7DWPlant.Sync)
            {
                HashSet<byte> groups;
                if (!station.PmcUsers.TryGetValue(userName, out groups))
                {
                    station.PmcUsers[userName] = groups = new HashSet<byte>();
                }
                groups.UnionWith(requestBuffer);
                for (int i = 0; i < requestBuffer.Length; i++)
                {
                    foreach (HashSet<byte> userGroups in station.PmcUsers.Values)
                    {
                        result[i] += (byte) (userGroups.Contains(requestBuffer[i]) ? 1 : 0);
                    }
                }
            }
            return S7DWStation.Reply(m_Results, hWnd, dynMode, requestId, confirmId, result, ref resultBuffer);
        }

        /// <summary>
        /// Switches the listed message ids off (mode 0) or on (mode 1).
        /// </summary>
        public int PmcMsgOnOff(IntPtr hWnd, uint mode, uint functionId, uint[] idList, ref byte[] resultBuffer)
        {
            m_Trace.Trace("S7DWPmc::PmcMsgOnOff()");
            return Messages(hWnd, 0, 0, 0, mode > 1 ? null : idList, mode, ref resultBuffer);
        }

        /// <summary>
        /// Acknowledges the message ids in the request; an id switched off is not acknowledged.
        /// </summary>
        public int PmcMsgAck(IntPtr hWnd, uint functionId, ushort dynMode, uint requestId, ushort confirmId, byte[] requestBuffer, ref byte[] resultBuffer)
        {
            m_Trace.Trace("S7DWPmc::PmcMsgAck()");
            return Messages(hWnd, dynMode, requestId, confirmId, Ids(requestBuffer), 3, ref resultBuffer);
        }

        /// <summary>
        /// Message ids of a request, or null when it is empty or not a multiple of 4 bytes.
        /// </summary>
        private static uint[] Ids(byte[] request)
        {
            if (request == null || request.Length == 0 || request.Length % 4 != 0)
            {
                return null;
            }
            uint[] ids = new uint[request.Length / 4];
            for (int i = 0; i < ids.Length; i++)
            {
                ids[i] = (uint) (request[4 * i] << 24 | request[4 * i + 1] << 16 | request[4 * i + 2] << 8 | request[4 * i + 3]);
            }
            return ids;
        }

        /// <summary>
        /// Applies an action to each id (0 off, 1 on, 2 none, 3 acknowledge) and returns the
        /// state byte of each.
        /// </summary>
        private int Messages(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, uint[] ids, uint action, ref byte[] resultBuffer)
        {
            m_Results.Clear();
            S7DWStation station = S7DWStation.Of(m_Conn, m_Results);
            if (station == null)
            {
                return 20480;
            }
            if (ids == null || ids.Length == 0)
            {
                m_Results.InvalidParameters = true;
                return 20754;
            }
            byte[] result = new byte[ids.Length];
            lock (S7DWPlant.Sync)
            {
                for (int i = 0; i < ids.Length; i++)
                {
                    if (action == 0)
                    {
                        station.DisabledMessages.Add(ids[i]);
                    }
                    else if (action == 1)
                    {
                        station.DisabledMessages.Remove(ids[i]);
                    }
                    else if (action == 3 && !station.DisabledMessages.Contains(ids[i]))
                    {
                        station.AckedMessages.Add(ids[i]);
                    }
                    result[i] = station.MessageState(ids[i]);
                }
            }
            return S7DWStation.Reply(m_Results, hWnd, dynMode, requestId, confirmId, result, ref resultBuffer);
        }
    }
}
