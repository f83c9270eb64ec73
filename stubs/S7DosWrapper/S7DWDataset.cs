// Stand-in for the driver wrapper assembly: S7DWDataset.
// Works on the simulated plant (S7DWPlant) instead of real devices.
using System;
using System.Collections.Generic;
using System.Net;

namespace Siemens.Automation.OnlineAccess.S7DosWrapper
{
    public class S7DWDataset
    {
        public S7DWDataset()
        {
        }
        public S7DWDataset(S7DWConn conn)
        {
        }
        public S7DWResults Results { get; set; }
        public int ReadDptDataset(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, ushort slot, ushort index, ref byte[] resBuffer, ref long readBytes)
        {
            return default;
        }
        public int ReadDptDataset(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, ref byte[] resBuffer, ushort slot, ushort index, ref long readBytes)
        {
            return default;
        }
        public int WriteDptDataset(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, ushort slot, ushort index, ref byte[] requestBuffer, int writeFlags)
        {
            return default;
        }
        public int WriteDptDataset(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, byte[] requestBuffer, ushort slot, ushort index, out byte[] dpv1ErrorCodes, int writeFlags)
        {
            dpv1ErrorCodes = default;
            return default;
        }
        public int WriteDptDataset(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, ushort slot, ushort index, ref byte[] requestBuffer, ref byte[] resultBuffer, int writeFlags)
        {
            return default;
        }
        public int WriteDptDataset(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, byte[] requestBuffer, ushort slot, ushort index, ref byte[] dpv1ErrorCodes, ref byte[] resultBuffer, int writeFlags)
        {
            return default;
        }
        public int ReadPnioDataset(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, ushort slot, ushort subslot, ushort index, byte[] resBuffer, ref long readBytes)
        {
            return default;
        }
        public int ReadPnioDataset(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, ushort slot, ushort subslot, ushort index, byte[] resBuffer, ref long readBytes, ref byte[] pnioErrorCodes)
        {
            return default;
        }
        public int ReadPnioDataset(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, int recordLength, byte[] recordInt, ushort slot, ushort subslot, ushort index, ref long readBytes)
        {
            return default;
        }
        public int ReadPnioDatasetARUUID(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, ushort slot, ushort subslot, ushort index, byte[] arUuId, byte[] resBuffer, ref long readBytes)
        {
            return default;
        }
        public int WritePnioDataset(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, ushort slot, ushort subslot, ushort index, byte[] requestBuffer)
        {
            return default;
        }
        public int WritePnioDataset(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, ushort slot, ushort subslot, ushort index, byte[] requestBuffer, ref byte[] pnioErrorCodes)
        {
            return default;
        }
        public int WritePnioDataset(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, byte[] requestBuffer, ushort slot, ushort subslot, ushort index)
        {
            return default;
        }
        public int ReadIeDataset(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, byte[] macAddress, bool useCd7, ref byte[] resBuffer, short slot, short index, ref long readBytes, uint ieFlags, ref bool resourceReadBack)
        {
            return default;
        }
        public int ReadIeDataset(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, byte[] macAddress, bool useCd7, short slot, short index, uint ieFlags, ref byte[] resultBuffer, ref long readBytes, ref bool resourceReadBack)
        {
            return default;
        }
        public int ReadIeDataset(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, byte[] requestBuffer, uint ieFlags, ref byte[] resultBuffer, ref long readBytes)
        {
            return default;
        }
        public int WriteIeDataset(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, byte[] macAddress, bool useCd7, ref byte[] datasetBuffer, short slot, short index, uint ieFlags, ref bool resourceReadBack)
        {
            return default;
        }
        public int WriteIeDataset(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, byte[] macAddress, bool useCd7, short slot, short index, byte[] datasetBuffer, uint ieFlags, ref bool resourceReadBack)
        {
            return default;
        }
        public int WriteIeDataset(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, byte[] requestBuffer, uint ieFlags)
        {
            return default;
        }
    }
}
