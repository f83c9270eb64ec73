// Stand-in for the driver wrapper assembly: S7DWPlc.
// Works on the simulated plant (S7DWPlant) instead of real devices.
using System;
using System.Collections.Generic;
using System.Net;

namespace Siemens.Automation.OnlineAccess.S7DosWrapper
{
    public class S7DWPlc
    {
        public S7DWPlc(S7DWConn conn)
        {
        }
        public int SetPlcTime(IntPtr hWnd, byte[] timeBuffer, uint timeBytes)
        {
            return default;
        }
        public int SetPlcTimeAndState(IntPtr hWnd, byte[] timeBuffer, uint timeBytes, uint flags)
        {
            return default;
        }
        public int GetPlcTime(IntPtr hWnd, byte[] timeBuffer, ref uint readBytes)
        {
            return default;
        }
        public int GetPlcTimeAndState(IntPtr hWnd, byte[] timeBuffer, ref uint readBytes, uint flags)
        {
            return default;
        }
    }
}
