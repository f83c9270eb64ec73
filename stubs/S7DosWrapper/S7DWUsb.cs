// Stand-in for the driver wrapper assembly: S7DWUsb.
// Works on the simulated plant (S7DWPlant) instead of real devices: the USB devices plugged into
// the local computer and their usb buffers (encoding in S7DWUsbDevice.Buffer).
using System;
using System.Linq;

namespace Siemens.Automation.OnlineAccess.S7DosWrapper
{
    public class S7DWUsb
    {
        private readonly S7DWTrace m_Trace = new S7DWTrace();

        public S7DWUsb(string localDevice)
        {
            Device = localDevice;
        }
        public S7DWResults Results { get; set; } = new S7DWResults();
        public string Device { get; set; }

        /// <summary>
        /// Finds the device with the address: 20500 (WrongDeviceName) without a local device name,
        /// 20755 (InvalidAddress) when no device has it.
        /// </summary>
        private int Find(byte deviceAddress, out S7DWUsbDevice device)
        {
            Results.Clear();
            device = null;
            if (string.IsNullOrEmpty(Device))
            {
                Results.WrongDeviceName = true;
                return 20500;
            }
            lock (S7DWPlant.Sync)
            {
                device = S7DWPlant.Data.UsbDevices.FirstOrDefault(d => d.Address == deviceAddress);
            }
            if (device == null)
            {
                Results.InvalidAddress = true;
                return 20755;
            }
            return 0;
        }

        /// <summary>
        /// Finds the device by vendor, product and serial number: WrongDeviceName (20500) when
        /// none matches, InvalidParameters (20754) without a serial number.
        /// </summary>
        private int Find(int vendorId, int productId, string serialNumber, out int deviceAddress)
        {
            Results.Clear();
            deviceAddress = 0;
            if (serialNumber == null)
            {
                Results.InvalidParameters = true;
                return 20754;
            }
            S7DWUsbDevice device = null;
            lock (S7DWPlant.Sync)
            {
                device = S7DWPlant.Data.UsbDevices.FirstOrDefault(d => d.VendorId == vendorId && d.ProductId == productId && d.SerialNumber == serialNumber);
            }
            if (device == null || string.IsNullOrEmpty(Device))
            {
                Results.WrongDeviceName = true;
                return 20500;
            }
            deviceAddress = device.Address;
            return 0;
        }

        public int GetDetailedInfo(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, byte deviceAddress, ref byte[] deviceRelease, ref byte deviceProtocol, ref int vendorId, ref int productId, ref string serialNumber, ref string deviceName)
        {
            m_Trace.Trace("S7DWUsb::GetDetailedInfo()");
            ushort release = 0;
            int ret = GetDetailedInfo(hWnd, dynMode, requestId, confirmId, deviceAddress, ref vendorId, ref productId, ref serialNumber, ref deviceName, ref release, ref deviceProtocol);
            if (ret == 0 && dynMode != 2)
            {
                deviceRelease = new byte[] { (byte) (release >> 8), (byte) release };
            }
            return ret;
        }
        public int GetDetailedInfo(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, byte deviceAddress, ref int vendorId, ref int productId, ref string serialNumber, ref string deviceName, ref ushort deviceRelease, ref byte deviceProtocol)
        {
            m_Trace.Trace("S7DWUsb::GetDetailedInfo()");
            S7DWUsbDevice device;
            int ret = Find(deviceAddress, out device);
            if (ret != 0 || S7DWDataset.CompleteIfAsync(hWnd, dynMode, requestId, confirmId, device.Buffer))
            {
                return ret;
            }
            vendorId = device.VendorId;
            productId = device.ProductId;
            serialNumber = device.SerialNumber;
            deviceName = device.DeviceName;
            deviceRelease = device.Release;
            deviceProtocol = device.Protocol;
            return 0;
        }
        public int GetDeviceAddress(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, int vendorId, int productId, string serialNumber, ref byte deviceAddress)
        {
            m_Trace.Trace("S7DWUsb::GetDeviceAddress()");
            int address;
            int ret = GetDeviceAddress(hWnd, dynMode, requestId, confirmId, serialNumber, vendorId, productId, out address);
            if (ret == 0)
            {
                deviceAddress = (byte) address;
            }
            return ret;
        }
        public int GetDeviceAddress(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, string serialNumber, int vendorId, int productId, out int deviceAddress)
        {
            m_Trace.Trace("S7DWUsb::GetDeviceAddress()");
            int ret = Find(vendorId, productId, serialNumber, out deviceAddress);
            if (ret == 0)
            {
                S7DWDataset.CompleteIfAsync(hWnd, dynMode, requestId, confirmId, new byte[] { (byte) deviceAddress });
            }
            return ret;
        }
        /// <summary>
        /// The device shows its location the way the modifier asks.
        /// </summary>
        public int ShowLocation(byte deviceAddress, int modifier)
        {
            m_Trace.Trace("S7DWUsb::ShowLocation()");
            S7DWUsbDevice device;
            int ret = Find(deviceAddress, out device);
            if (ret == 0)
            {
                device.LocationModifier = modifier;
            }
            return ret;
        }
        public int ResetUsbDevice(byte deviceAddress, int modifier)
        {
            m_Trace.Trace("S7DWUsb::ResetUsbDevice()");
            S7DWUsbDevice device;
            int ret = Find(deviceAddress, out device);
            if (ret == 0)
            {
                device.ResetCount++;
            }
            return ret;
        }
        /// <summary>
        /// Decodes a usb buffer; sets NoLocalMemoryAvailable (and leaves the defaults) when it is
        /// malformed.
        /// </summary>
        public void FillUsbNode(out byte[] deviceRelease, out byte deviceProtocol, out string deviceName, out int vendorId, out int productId, out string serialNumber, byte[] usbBuffer)
        {
            m_Trace.Trace("S7DWUsb::FillUsbNode()");
            Results.Clear();
            S7DWUsbDevice device = S7DWUsbDevice.Decode(usbBuffer);
            if (device == null)
            {
                Results.NoLocalMemoryAvailable = true;
                device = new S7DWUsbDevice();
            }
            deviceRelease = new byte[] { (byte) (device.Release >> 8), (byte) device.Release };
            deviceProtocol = device.Protocol;
            deviceName = device.DeviceName;
            vendorId = device.VendorId;
            productId = device.ProductId;
            serialNumber = device.SerialNumber;
        }
        public void FillUsbAddress(out int deviceAddress, byte[] usbBuffer)
        {
            m_Trace.Trace("S7DWUsb::FillUsbAddress()");
            Results.Clear();
            S7DWUsbDevice device = S7DWUsbDevice.Decode(usbBuffer);
            Results.NoLocalMemoryAvailable = device == null;
            deviceAddress = device == null ? 0 : device.Address;
        }
    }
}
