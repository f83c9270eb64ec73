// Stand-in for the driver wrapper assembly: S7DWUsb.
// Works on the simulated plant (S7DWPlant) instead of real devices.
using System;
using System.Collections.Generic;
using System.Net;

namespace Siemens.Automation.OnlineAccess.S7DosWrapper
{
    public class S7DWUsb
    {
        public S7DWUsb(string localDevice)
        {
        }
        public S7DWResults Results { get; set; }
        public string Device { get; set; }
        public int GetDetailedInfo(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, byte deviceAddress, ref byte[] deviceRelease, ref byte deviceProtocol, ref int vendorId, ref int productId, ref string serialNumber, ref string deviceName)
        {
            return default;
        }
        public int GetDetailedInfo(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, byte deviceAddress, ref int vendorId, ref int productId, ref string serialNumber, ref string deviceName, ref ushort deviceRelease, ref byte deviceProtocol)
        {
            return default;
        }
        public int GetDeviceAddress(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, int vendorId, int productId, string serialNumber, ref byte deviceAddress)
        {
            return default;
        }
        public int GetDeviceAddress(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, string serialNumber, int vendorId, int productId, out int deviceAddress)
        {
            deviceAddress = default;
            return default;
        }
        public int ShowLocation(byte deviceAddress, int modifier)
        {
            return default;
        }
        public int ResetUsbDevice(byte deviceAddress, int modifier)
        {
            return default;
        }
        public void FillUsbNode(out byte[] deviceRelease, out byte deviceProtocol, out string deviceName, out int vendorId, out int productId, out string serialNumber, byte[] usbBuffer)
        {
            deviceRelease = default;
            deviceProtocol = default;
            deviceName = default;
            vendorId = default;
            productId = default;
            serialNumber = default;
        }
        public void FillUsbAddress(out int deviceAddress, byte[] usbBuffer)
        {
            deviceAddress = default;
        }
    }
}
