// Stand-in for the driver wrapper assembly: S7DWVariable.
// Works on the simulated plant (S7DWPlant) instead of real devices.
using System;
using System.Collections.Generic;
using System.Net;

namespace Siemens.Automation.OnlineAccess.S7DosWrapper
{
    public class S7DWVariable
    {
        public S7DWVariable()
        {
        }
        public S7DWVariable(S7DWConn conn)
        {
        }
        public int ReadVariable(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, bool useSegmentation, byte[] requestBuffer, out byte[] resultBuffer, byte numberOfVariables)
        {
            resultBuffer = default;
            return default;
        }
        public int WriteVariable(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, bool useSegmentation, byte[] requestBuffer, out byte[] resultBuffer, byte numberOfVariables)
        {
            resultBuffer = default;
            return default;
        }
        public int CyclicReadCreate(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, out int contractId, byte varNr, byte timeBase, byte multipleTime, byte[] requestBuffer, out byte[] resultBuffer, uint flags)
        {
            contractId = default;
            resultBuffer = default;
            return default;
        }
        public int CyclicReadStart(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, ushort contractId)
        {
            return default;
        }
        public int CyclicReadStop(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, ushort contractId)
        {
            return default;
        }
        public int CyclicReadDelete(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, ushort contractId)
        {
            return default;
        }
    }
}
