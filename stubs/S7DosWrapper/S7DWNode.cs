// Stand-in for the driver wrapper assembly: S7DWNode.
// Works on the simulated plant (S7DWPlant) instead of real devices.
using System;
using System.Collections.Generic;
using System.Net;

namespace Siemens.Automation.OnlineAccess.S7DosWrapper
{
    public class S7DWNode
    {
        public S7DWNode()
        {
        }
        public S7DWNode(S7DWConn conn)
        {
        }
        public S7DWResults Results { get; set; }
        public int Boot(IntPtr hWnd, int objType, S7DWConn conn, bool pcTcloc, bool opHack)
        {
            return default;
        }
        public int StartNode()
        {
            return default;
        }
        public int StopNode()
        {
            return default;
        }
        public int ResumeNode()
        {
            return default;
        }
        public int MemMode_Ram(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId)
        {
            return default;
        }
        public int MemMode_Eprom(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId)
        {
            return default;
        }
        public int ClearRemoteMC(S7DWDebug dwDebug, IntPtr hWnd)
        {
            return default;
        }
        public int ShowLocation(IntPtr hWnd, bool noMsgHandler, ushort dynMode, uint requestId, ushort confirmId)
        {
            return default;
        }
        public int StartHNode(short cpuId, ref byte state)
        {
            return default;
        }
        public int StopHNode(short cpuId, ref byte state)
        {
            return default;
        }
    }
}
