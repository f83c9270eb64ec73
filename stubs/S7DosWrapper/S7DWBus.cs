// Stand-in for the devices behind the driver wrapper: the PROFIBUS bus with its DP slaves and the
// USB devices of the simulated plant.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Siemens.Automation.OnlineAccess.S7DosWrapper
{
    /// <summary>
    /// A DP slave on the PROFIBUS bus.
    /// </summary>
    public class S7DWDpSlave
    {
        public int Address { get; set; }
        public int IdentNumber { get; set; }

        /// <summary>
        /// Set by a Set_Slave_Add with noAddChange: the address can no longer be changed.
        /// </summary>
        public bool NoAddChange { get; set; }

        /// <summary>
        /// Address of the master that parameterized the slave; 255 while none has.
        /// </summary>
        public int MasterAddress { get; set; } = 255;
        public byte[] ExtDiagnosis { get; set; } = new byte[0];

        /// <summary>
        /// User data the last Set_Slave_Add carried.
        /// </summary>
        public byte[] RemSlaveData { get; set; }
    }

    /// <summary>
    /// Settings of the PROFIBUS bus the local device is attached to (times in bit times).
    /// </summary>
    public class S7DWPbBus
    {
        public int OwnAddress { get; set; } = 0;
        public int Baudrate { get; set; } = 1500000;
        public int Hsa { get; set; } = 126;
        public int TSlot { get; set; } = 300;
        public int MinTsdr { get; set; } = 11;
        public int MaxTsdr { get; set; } = 150;
        public int Tqui { get; set; } = 0;
        public int Tset { get; set; } = 1;
        public int Ttr { get; set; } = 10000;
        public int GapFactor { get; set; } = 10;
        public int RetryLimit { get; set; } = 1;
    }

    /// <summary>
    /// A USB device plugged into the local computer.
    /// </summary>
    public class S7DWUsbDevice
    {
        public byte Address { get; set; }
        public int VendorId { get; set; }
        public int ProductId { get; set; }
        public string SerialNumber { get; set; }
        public string DeviceName { get; set; }
        public ushort Release { get; set; }
        public byte Protocol { get; set; }

        /// <summary>
        /// Modifier of the last show-location request; -1 while none came.
        /// </summary>
        public int LocationModifier { get; set; } = -1;
        public int ResetCount { get; set; }

        /// <summary>
        /// The device's usb buffer (the stand-in's own encoding): address u8, release u16,
        /// protocol u8, vendor id u16, product id u16, serial number and device name each as
        /// length u8 + ASCII (big-endian).
        /// </summary>
        public byte[] Buffer
        {
            get
            {
                byte[] serial = Encoding.ASCII.GetBytes(SerialNumber ?? "");
                byte[] name = Encoding.ASCII.GetBytes(DeviceName ?? "");
                List<byte> b = new List<byte> { Address, (byte) (Release >> 8), (byte) Release, Protocol, (byte) (VendorId >> 8), (byte) VendorId, (byte) (ProductId >> 8), (byte) ProductId, (byte) serial.Length };
                b.AddRange(serial);
                b.Add((byte) name.Length);
                b.AddRange(name);
                return b.ToArray();
            }
        }

        /// <summary>
        /// Decodes a usb buffer; null when it is malformed.
        /// </summary>
        public static S7DWUsbDevice Decode(byte[] buffer)
        {
            if (buffer == null || buffer.Length < 10 || buffer.Length < 10 + buffer[8] || buffer.Length < 10 + buffer[8] + buffer[9 + buffer[8]])
            {
                return null;
            }
            int serialLength = buffer[8];
            return new S7DWUsbDevice
            {
                Address = buffer[0],
                Release = (ushort) ((buffer[1] << 8) | buffer[2]),
                Protocol = buffer[3],
                VendorId = (buffer[4] << 8) | buffer[5],
                ProductId = (buffer[6] << 8) | buffer[7],
                SerialNumber = Encoding.ASCII.GetString(buffer, 9, serialLength),
                DeviceName = Encoding.ASCII.GetString(buffer, 10 + serialLength, buffer[9 + serialLength]),
            };
        }
    }

    internal partial class S7DWPlantData
    {
        internal readonly List<S7DWDpSlave> DpSlaves = new List<S7DWDpSlave>();
        internal readonly S7DWPbBus PbBus = new S7DWPbBus();
        internal readonly List<S7DWUsbDevice> UsbDevices = new List<S7DWUsbDevice>();
    }

    public static partial class S7DWPlant
    {
        /// <summary>
        /// Puts a DP slave with the given ident number on the PROFIBUS bus.
        /// </summary>
        public static S7DWDpSlave AddDpSlave(int address, int identNumber)
        {
            lock (Sync)
            {
                S7DWDpSlave slave = new S7DWDpSlave { Address = address, IdentNumber = identNumber };
                s_Data.DpSlaves.Add(slave);
                return slave;
            }
        }

        /// <summary>
        /// Plugs a USB device in; it gets the next free device address.
        /// </summary>
        public static S7DWUsbDevice AddUsbDevice(int vendorId, int productId, string serialNumber, string deviceName, ushort release, byte protocol)
        {
            lock (Sync)
            {
                byte address = (byte) (s_Data.UsbDevices.Count == 0 ? 1 : s_Data.UsbDevices.Max(d => d.Address) + 1);
                S7DWUsbDevice device = new S7DWUsbDevice { Address = address, VendorId = vendorId, ProductId = productId, SerialNumber = serialNumber, DeviceName = deviceName, Release = release, Protocol = protocol };
                s_Data.UsbDevices.Add(device);
                return device;
            }
        }
    }
}
