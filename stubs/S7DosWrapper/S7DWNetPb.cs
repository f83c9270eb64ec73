// Stand-in for the driver wrapper assembly: S7DWNetPb.
// Works on the simulated plant (S7DWPlant) instead of real devices.
using System;
using System.Collections.Generic;
using System.Net;

namespace Siemens.Automation.OnlineAccess.S7DosWrapper
{
    public class S7DWNetPb
    {
        public S7DWNetPb(string localDevice)
        {
        }
        public int GetLifeList(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, ref byte[] resultBuffer, ref long readBytes)
        {
            return default;
        }
        public int GetDirectPlc(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, ref byte[] resultBuffer)
        {
            return default;
        }
        public int SlaveDiagnose(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, short dpSlaveAddress, byte[] resultBuffer, ref long readBytes)
        {
            return default;
        }
        public int SetSlaveAddress(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, short oldDpSlaveAddress, short newDpSlaveAddress, bool noAddChange, int identNumber, byte[] requestBuffer)
        {
            return default;
        }
        public int GetReport(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, byte[] resultBuffer, ref long readBytes)
        {
            return default;
        }
        public int GetBaudrate(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, byte[] resultBuffer, ref long readBytes)
        {
            return default;
        }
        public int GetBusParams(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, byte[] resultBuffer, ref long readBytes)
        {
            return default;
        }
    }
}
