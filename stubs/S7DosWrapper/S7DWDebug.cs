// Stand-in for the driver wrapper assembly: S7DWDebug.
// Works on the simulated plant (S7DWPlant) instead of real devices.
using System;
using System.Collections.Generic;
using System.Net;

namespace Siemens.Automation.OnlineAccess.S7DosWrapper
{
    public class S7DWDebug
    {
        public S7DWDebug()
        {
        }
        public S7DWDebug(S7DWConn conn)
        {
        }
        public int CreateTestContract(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, byte de2class, byte functionId, ref byte requestNumber, byte[] requestBuffer, ref byte[] resultBuffer)
        {
            return default;
        }
        public int DeleteTestContract(IntPtr hWnd, uint userId)
        {
            return default;
        }
        public int RecreateContract(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, ref byte contractRequestId, ref byte[] resultBuffer)
        {
            return default;
        }
        public int CpuManageTestContract(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, bool start, byte[] requests)
        {
            return default;
        }
        public int CpuDeleteTestContract(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, byte[] requests)
        {
            return default;
        }
        public int DirAllTestContracts(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, ref byte[] resultBuffer)
        {
            return default;
        }
        public int ReadTestContract(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, byte requestType, byte contractRequestId, ref byte[] resultBuffer)
        {
            return default;
        }
    }
}
