// Stand-in for the driver wrapper assembly: S7DWPmc.
// Works on the simulated plant (S7DWPlant) instead of real devices.
using System;
using System.Collections.Generic;
using System.Net;

namespace Siemens.Automation.OnlineAccess.S7DosWrapper
{
    public class S7DWPmc
    {
        public S7DWPmc()
        {
        }
        public S7DWPmc(S7DWConn conn)
        {
        }
        public int PmcUpdate(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, byte[] requestBuffer, ref byte[] resultBuffer)
        {
            return default;
        }
        public int PmcMsgMode(IntPtr hWnd, string userName, ushort dynMode, uint requestId, ushort confirmId, byte[] requestBuffer, ref byte[] resultBuffer)
        {
            return default;
        }
        public int PmcMsgOnOff(IntPtr hWnd, uint mode, uint functionId, uint[] idList, ref byte[] resultBuffer)
        {
            return default;
        }
        public int PmcMsgAck(IntPtr hWnd, uint functionId, ushort dynMode, uint requestId, ushort confirmId, byte[] requestBuffer, ref byte[] resultBuffer)
        {
            return default;
        }
    }
}
