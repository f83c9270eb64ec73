using System;
using Siemens.Automation.OnlineAccess.OnlineInterface;
using Siemens.Automation.OnlineAccess.S7DosWrapper;

namespace Siemens.Automation.OnlineAccess.S7SDDnet
{
    /// <summary>
    /// Class to wrap S7Usb transfers 
    /// </summary>
    public class S7Usb
    {
        readonly S7NetPb   m_NetPb;
        readonly S7Trace                 m_Trace;
        readonly S7DWUsb                   m_S7DWUsb;

        private S7Usb()
        {
        }
		
        /// <summary>
        /// Both wrappers are made also when localDevice is null; the wrapper then reports the
        /// empty device name.
        /// </summary>
        public S7Usb(string localDevice)
        {
            m_S7DWUsb = new S7DWUsb(localDevice);
            m_NetPb = new S7NetPb(localDevice);
            m_Trace = new S7Trace();
        }

        /// <summary>
        /// get Device information  
        /// </summary>
        /// <param name="dynamicMode">dynamic information</param>
        /// <param name="deviceAddress">unique device address  which must be determined by S7_GET_DEVICE_ADDRESS_BY_DETAILED_INFO</param>
        /// <param name="vendorId">VendorId</param>
        /// <param name="productId">ProductId</param>
        /// <param name="serialNumber">SerialNumber</param>
        /// <param name="deviceName">DeviceName optional maybe null pointer</param>
        /// <param name="deviceRelease">optional maybe null pointer</param>
        /// <param name="deviceProtocol">optional maybe null pointer</param>
        /// <returns>error code</returns>
        public int GetDetailedInfo(DynamicModeManager dynamicMode, byte deviceAddress, ref int vendorId, ref int productId, 
            ref string serialNumber, ref string deviceName, ref byte[] deviceRelease,
            ref byte deviceProtocol) 
        {
            // Checked before any native call, since the native layer needs the device name to
            // reach the adapter.
            if (String.IsNullOrEmpty(m_S7DWUsb.Device))
            {
                return (int) OamInternalErrorCode.UsbDeviceNameEmpty;
            }
            // The message loop window handle is passed to every native call, presumably for
            // replies or dialogs.
            IntPtr dialogHwnd = S7MessageLoopManager.HWnd;
            // A null dynamicMode is sent as mode, request id and confirm id all zero. The same
            // convention is used throughout this class.
            int   er = dynamicMode == null ? 
                m_S7DWUsb.GetDetailedInfo(dialogHwnd, 0, 0, 0, deviceAddress, 
				ref deviceRelease, ref deviceProtocol, ref vendorId, ref productId, ref serialNumber, ref deviceName) :
				m_S7DWUsb.GetDetailedInfo(dialogHwnd, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, deviceAddress, 
				ref deviceRelease, ref deviceProtocol, ref vendorId, ref productId, ref serialNumber, ref deviceName);
            // A memory shortage reported by the wrapper overrides whatever code the native call
            // returned.
            if (m_S7DWUsb.Results.NoLocalMemoryAvailable)
            {
                return (int) OamInternalErrorCode.NoMoreLocalMemoryResource;
            }
            return er;
        }

        /// <summary>
        /// get Device Information, new deviceRelease for USB_V2
        /// </summary>
        /// <param name="dynamicMode">dynamic information</param>
        /// <param name="deviceAddress">unique device address  which must be determined by S7_GET_DEVICE_ADDRESS_BY_DETAILED_INFO</param>
        /// <param name="vendorId">vendorId</param>
        /// <param name="productId">productId</param>
        /// <param name="serialNumber">serialNumber</param>
        /// <param name="deviceName">deviceName, optional maybe null pointer</param>
        /// <param name="deviceRelease">deviceRelease, optional maybe null pointer</param>
        /// <param name="deviceProtocol">deviceProtocol, optional maybe null pointer</param>
        /// <returns>error code</returns>
        public int GetDetailedInfo(DynamicModeManager dynamicMode, byte deviceAddress, ref int vendorId, 
            ref int productId, ref string serialNumber, ref string deviceName, 
			ref ushort deviceRelease, ref byte deviceProtocol) 				
		{
            // Same check as IsNullOrEmpty in the overload above.
            if (m_S7DWUsb.Device == null || m_S7DWUsb.Device.Length == 0)
			{
				return (int)OamInternalErrorCode.UsbDeviceNameEmpty;
			}
			int er = 0;
            IntPtr dialogHwnd = S7MessageLoopManager.HWnd;
            if(dynamicMode == null)
			{
				// This overload passes a ushort release and orders the ref arguments differently
				// from the byte[] overload.
				er = m_S7DWUsb.GetDetailedInfo(dialogHwnd, 0, 0, 0, deviceAddress, 
				ref vendorId, ref productId, ref serialNumber, ref deviceName, ref deviceRelease, ref deviceProtocol);

			}
			else
			{
				er = m_S7DWUsb.GetDetailedInfo(dialogHwnd, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, deviceAddress, 
				ref vendorId, ref productId, ref serialNumber, ref deviceName, ref deviceRelease, ref deviceProtocol);
			}
			if (m_S7DWUsb.Results.NoLocalMemoryAvailable)
            {
                return (int) OamInternalErrorCode.NoMoreLocalMemoryResource;
            }
			return er;				
		}
		
		/// <summary>
		///  Determine device address by means of serial number; vendor id and productid
		/// </summary>
		/// <param name="dynamicMode">dynamic information</param>
		/// <param name="vendorId">vendorId</param>
		/// <param name="productId">productId</param>
		/// <param name="serialNumber">serialNumber</param>
		/// <param name="deviceAddress">unique device address  which must be determined by S7_GET_DEVICE_ADDRESS_BY_DETAILED_INFO</param>
		/// <returns>error code</returns>
        public int GetDeviceAddress(DynamicModeManager dynamicMode, long vendorId, long productId, string serialNumber, ref byte deviceAddress)
		{
			int er = 0;
            IntPtr dialogHwnd = S7MessageLoopManager.HWnd;
            if (dynamicMode != null)
			{
				// vendorId and productId are narrowed from long to int without a range check.
				er = m_S7DWUsb.GetDeviceAddress(dialogHwnd, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, (int) vendorId, (int) productId, serialNumber, ref deviceAddress);
			}
			else
			{
				er = m_S7DWUsb.GetDeviceAddress(dialogHwnd, 0, 0, 0, (int) vendorId, (int) productId, serialNumber, ref deviceAddress);
			}
			// Checked in this order, so a wrong device name wins over invalid parameters, which
			// wins over a memory shortage, and each one wins over er.
			if (m_S7DWUsb.Results.WrongDeviceName)
            {
                return (int) OamInternalErrorCode.UsbDeviceNotFound;
            }
			if (m_S7DWUsb.Results.InvalidParameters)
            {
                return (int) OamInternalErrorCode.InvalidParameter;
            }
            if (m_S7DWUsb.Results.NoLocalMemoryAvailable)
            {
                return (int) OamInternalErrorCode.NoMoreLocalMemoryResource;
            }
			return er;
		}

		/// <summary>
		/// get detailed information of an USB node
		/// </summary>
		/// <param name="dynamicMode">dynamic information</param>
        /// <param name="usbNode">USBs7Node</param>
		/// <returns>error code</returns>
		public int GetDetailedInfo(DynamicModeManager dynamicMode, IS7USBNode usbNode)
		{
			if (usbNode == null)
			{
				return (int) OamGenericErrorCode.InvalidParameterData;
			}
			if (m_S7DWUsb.Device == null || m_S7DWUsb.Device.Length == 0)
			{
				return (int)OamInternalErrorCode.UsbDeviceNameEmpty;
			}
            // Works only on the internal interface, because the setters it needs are not on the
            // public IS7USBNode.
            IS7USBNodeInternal node = usbNode as IS7USBNodeInternal;
            if (node == null)
			{
				return (int) OamGenericErrorCode.InvalidParameterData;
			}
            IS7USBDiscoverAddress sadr = node.Address as IS7USBDiscoverAddress;

            if (sadr == null)
			{
				return (int) OamGenericErrorCode.InvalidParameterData;
			}
            IOamS7USBAddressInternal s7adr = sadr.RemoteStationAddress as IOamS7USBAddressInternal;
            if (s7adr == null)
			{
				return (int) OamGenericErrorCode.InvalidParameterData;
			}

			int er = 0;
            IntPtr dialogHwnd = S7MessageLoopManager.HWnd;
            // Only the low 8 bits of the address are passed to the native call.
            byte deviceAddress = (byte) s7adr.DeviceAddress;
			byte[] deviceRelease = null;
			byte deviceProtocol = new byte();
			int vendorId = new Int32();
			int productId = new Int32();
			string serialNumber = null;
			string deviceName = null;

			if (dynamicMode == null)
			{
				er = m_S7DWUsb.GetDetailedInfo(dialogHwnd, 0, 0, 0, deviceAddress, 
                    ref deviceRelease, ref deviceProtocol, ref vendorId, ref productId, ref serialNumber, ref deviceName);
			}
			else
			{
				 er = m_S7DWUsb.GetDetailedInfo(dialogHwnd, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, deviceAddress, 
                     ref deviceRelease, ref deviceProtocol, ref vendorId, ref productId, ref serialNumber, ref deviceName);
			}
			// Results are copied back only for synchronous calls or Type1 dynamic mode. In other
			// modes the data is assumed to arrive later, so the node is left unchanged.
			if (dynamicMode == null || dynamicMode.DynamicMode == (int) DynamicModeType.Type1)
			{
				if (er == 0)
				{
					node.DeviceReleaseInt  = deviceRelease;
					node.DeviceProtocolInt = deviceProtocol;

					s7adr.VendorId  = vendorId;
					s7adr.ProductId = productId;
					// A null serial number or name keeps the node's earlier value instead of
					// clearing it.
					if (serialNumber != null)
					{
						s7adr.SerialNumber = serialNumber;
					}
					if (deviceName != null)
					{
						node.DeviceNameInt = deviceName;
					}
				}
			}
			if (m_S7DWUsb.Results.NoLocalMemoryAvailable)
            {
                return (int) OamInternalErrorCode.NoMoreLocalMemoryResource;
            }
			return er;				
		}

		/// <summary>
		/// get Device Address
		/// </summary>
		/// <param name="dynamicMode">dynamic information</param>
		/// <param name="usbAddress">S7UsbAddress</param>
		/// <returns>error code</returns>
		public int GetDeviceAddress(DynamicModeManager dynamicMode, IOamS7USBAddress usbAddress)
		{
			int er = 0;
			if (usbAddress == null)
			{
				return (int) OamGenericErrorCode.InvalidParameterData;
			}
			if (m_S7DWUsb.Device == null || m_S7DWUsb.Device.Length == 0)
			{
				return (int)OamInternalErrorCode.UsbDeviceNameEmpty;
			}
            IntPtr dialogHwnd = S7MessageLoopManager.HWnd;
            // The cast result is used without a null check when DeviceAddressInt is assigned
            // below.
            IOamS7USBAddressInternal adr = usbAddress as IOamS7USBAddressInternal;
            int deviceAddress;

			if (dynamicMode != null)
			{
				er = m_S7DWUsb.GetDeviceAddress(dialogHwnd, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, 
											  usbAddress.SerialNumber, usbAddress.VendorId, usbAddress.ProductId, out deviceAddress);
			}
			else
			{
				er = m_S7DWUsb.GetDeviceAddress(dialogHwnd, 0, 0, 0,
											  usbAddress.SerialNumber, usbAddress.VendorId, usbAddress.ProductId, out deviceAddress);
			}
			// Written before the memory check, so the node receives the out value even when the
			// call fails.
			adr.DeviceAddressInt = deviceAddress;

			if (m_S7DWUsb.Results.NoLocalMemoryAvailable)
            {
                return (int) OamInternalErrorCode.NoMoreLocalMemoryResource;
            }
			return er;
		}

		/// <summary>
		/// ShowLocation
		/// </summary>
		/// <param name="usbAddress">IOamS7USBAddress</param>
		/// <param name="modifier">modifier</param>
		/// <returns>error which should be ignored</returns>
		public int ShowLocation(IOamS7USBAddress usbAddress, int modifier) 
		{
			if (m_S7DWUsb.Device == null || m_S7DWUsb.Device.Length == 0)
			{
				return (int)OamInternalErrorCode.UsbDeviceNameEmpty;
			}
			// The modifier must fit in 16 bits; for example 0x10000 is rejected.
			if (modifier > 0xffff)
				return (int) OamInternalErrorCode.InvalidParameterData;

			if (usbAddress == null)
			{
				return (int) OamInternalErrorCode.InvalidParameterData;
			}

			byte deviceAddress = (byte) usbAddress.DeviceAddress;
			return m_S7DWUsb.ShowLocation(deviceAddress, modifier);
		}

		/// <summary>
		/// Get information about SMC (Device life and max life time).
		/// </summary>
		/// <param name="dynamicMode">dynamic information</param>
		/// <param name="resultBuffer">result buffer</param>
		/// <param name="readBytes">number of read bytes</param>
		/// <returns>er = 0 or error code</returns>
		public int GetLifeList(DynamicModeManager dynamicMode, ref byte[] resultBuffer, ref long readBytes)
		{
			// Delegated to S7NetPb built from the same device name; no device name check is made
			// here.
			return m_NetPb.GetLifeList(dynamicMode, ref resultBuffer, ref readBytes);
		}

		/// <summary>
		/// Reset of USB transmission 
		/// </summary>
		/// <param name="usbAddress">USB address which must be determined by GetDeviceAddress</param>
		/// <param name="modifier">not evaluated</param>
		/// <returns>error or 0</returns>
		public int ResetUsbDevice(IOamS7USBAddress usbAddress, int modifier) 
		{
			if (m_S7DWUsb.Device == null || m_S7DWUsb.Device.Length == 0)
			{
				return (int)OamInternalErrorCode.UsbDeviceNameEmpty;
			}
			if (modifier > 0xffff)
				return (int)OamInternalErrorCode.InvalidParameterData;

			if (usbAddress == null)
			{
				return (int)OamInternalErrorCode.InvalidParameterData;
			}

			byte deviceAddress = (byte)usbAddress.DeviceAddress;
			return m_S7DWUsb.ResetUsbDevice(deviceAddress, modifier);
		}

		/// <summary>
		/// fill USBNode with new info
		/// </summary>
		/// <param name="usbNode">USBs7Node</param>
		/// <param name="usbBuffer">byte buffer</param>
		/// <returns>error code</returns>
		public int FillUsbNode(IS7USBNode usbNode, byte[] usbBuffer) 
		{
			if ((usbNode == null) || (usbBuffer == null) || (usbBuffer.Length == 0))
			{
				return ((int) OamInternalErrorCode.InvalidParameter);
			}

            IS7USBNodeInternal node = usbNode as IS7USBNodeInternal;
            if (node == null)
			{
				return (int) OamGenericErrorCode.InvalidParameterData;
			}

            ISPS7Address adr = node.Address as ISPS7Address;
            if (adr == null)
			{
				return (int) OamGenericErrorCode.InvalidParameterData;
			}

            IOamS7USBAddressInternal s7USBadr = adr.RemoteStationAddress as IOamS7USBAddressInternal;
            if (s7USBadr == null)
			{
				return (int) OamGenericErrorCode.InvalidParameterData;
			}
			byte [] deviceRelease;
			byte deviceProtocol;
			string deviceName = null;
			int vendorId;
			int productId;
			string serialNumber = null;
			m_S7DWUsb.FillUsbNode(out deviceRelease, out deviceProtocol, out deviceName, 
                                out vendorId, out productId, out serialNumber, usbBuffer);
			// Checked before any field is assigned, so the node stays untouched if the buffer
			// could not be decoded.
			if (m_S7DWUsb.Results.NoLocalMemoryAvailable)
            {
                return (int) OamInternalErrorCode.NoMoreLocalMemoryResource;
            }
			node.DeviceReleaseInt = deviceRelease;
			node.DeviceProtocolInt = deviceProtocol;
			s7USBadr.VendorId = vendorId;
			s7USBadr.ProductId = productId;
			if (deviceName != null)
				node.DeviceNameInt = deviceName;
			if (serialNumber != null)
				s7USBadr.SerialNumber = serialNumber;
			return 0;
		}
		
		/// <summary>
		/// FillUsbAddress; the address and serial number are read from
		/// the passed buffer and copied to the USBAddress address serial number 
		/// </summary>
		/// <param name="usbAddress">USBAddress</param>
		/// <param name="usbBuffer">byte buffer</param>
		/// <returns>error code</returns>
		public int FillUsbAddress(IOamS7USBAddress usbAddress, byte [] usbBuffer) 
		{
			m_Trace.Trace("S7Usb::FillUsbAddress()");
			if ((usbAddress == null) || (usbBuffer == null) || (usbBuffer.Length == 0))
			{
				return ((int) OamInternalErrorCode.InvalidParameter);
			}
            IOamS7USBAddressInternal s7USBadr = usbAddress as IOamS7USBAddressInternal;

			int deviceAddress;
			// Checked before the address is assigned, as in FillUsbNode.
			m_S7DWUsb.FillUsbAddress(out deviceAddress, usbBuffer);
			if (m_S7DWUsb.Results.NoLocalMemoryAvailable)
			{
				return (int) OamInternalErrorCode.NoMoreLocalMemoryResource;
			}
			s7USBadr.DeviceAddressInt = deviceAddress;
			return 0;
		}
    }
}
