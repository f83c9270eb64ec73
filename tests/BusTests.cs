/*
 * Exercises the PROFIBUS and USB services of S7NetPb and S7Usb against the simulated plant kept by
 * S7DWPlant. Each test first calls S7DWPlant.Reset and then adds the slaves or USB devices it
 * needs, and it creates the wrapper objects only after that. Results are integer codes: 0 means
 * success, and other codes are compared with named error enums or literal values.
 */
using System;
using Siemens.Automation.OnlineAccess.OnlineInterface;
using Siemens.Automation.OnlineAccess.S7DosWrapper;
using Siemens.Automation.OnlineAccess.S7SDDnet;
using Xunit;

namespace S7SDDnet.Tests
{
    public class BusTests
    {
        [Fact]
        public void LifeListSetAddressDiagnose()
        {
            // Reset comes first so that only the two slaves added below are on the bus when the
            // life list is read.
            S7DWPlant.Reset();
            // The second argument is the slave's ident number. SetSlaveAddress below must be given
            // the same value, or it refuses the move.
            S7DWPlant.AddDpSlave(5, 0x8037);
            S7DWPlant.AddDpSlave(9, 0x1234);
            S7NetPb pb = new S7NetPb("S7ONLINE");
            // The list has 127 entries, one for each address from 0 to 126. An address with no
            // station reads 0xFF, as the check on address 7 shows.
            byte[] list = new byte[127];
            long readBytes = 0;
            Assert.Equal(0, pb.GetLifeList(null, ref list, ref readBytes));
            Assert.NotEqual(0xFF, list[5]);
            Assert.NotEqual(0xFF, list[9]);
            Assert.Equal(0xFF, list[7]);

            // Moves slave 5 to address 7 with false, so address changes stay allowed. The
            // diagnosis below reads the slave at its new address 7.
            Assert.Equal(0, pb.SetSlaveAddress(null, 5, 7, false, 0x8037, null));
            byte[] diagnosis = new byte[32];
            Assert.Equal(0, pb.SlaveDiagnose(null, 7, diagnosis, ref readBytes));
            // Bytes 4 and 5 of the diagnosis hold the ident number the slave was added with, high
            // byte first: 0x8037 reads back as 0x80, 0x37.
            Assert.Equal(new byte[] { 0x80, 0x37 }, diagnosis[4..6]);
            // Target 127 lies outside the 0 to 126 range that the life list covers, so the move is
            // refused with OA_EINVAL.
            Assert.Equal((int)Error.OA_EINVAL, pb.SetSlaveAddress(null, 7, 127, false, 0x8037, null));
            // Wrapper's own refusals: wrong ident number, address taken, locked by noAddChange.
            Assert.Equal((int)Error.OA_EINVAL, pb.SetSlaveAddress(null, 9, 8, false, 0x9999, null));
            // Address 7 now belongs to the slave moved there above, so this move fails with 20755.
            Assert.Equal(20755, pb.SetSlaveAddress(null, 9, 7, false, 0x1234, null));
            // Passing true locks the slave after this move to 8. The next attempt to move it, from
            // 8 to 10, is refused with 0x5005.
            Assert.Equal(0, pb.SetSlaveAddress(null, 9, 8, true, 0x1234, null));
            Assert.Equal(0x5005, pb.SetSlaveAddress(null, 8, 10, false, 0x1234, null));

            // Bus data: own address 0, station PB 3 active, slaves 7 and 8 passive, 1.5 Mbit/s.
            S7DWPlant.AddStation(new InternalPbAddress(3));
            // plc starts as null and GetDirectPlc fills it through the ref. Its first byte is the
            // address of the PROFIBUS station added just above.
            byte[] plc = null;
            Assert.Equal(0, pb.GetDirectPlc(null, ref plc));
            Assert.Equal(3, plc[0]);
            byte[] report = new byte[8], baud = new byte[4], bus = new byte[20];
            Assert.Equal(0, pb.GetReport(null, report, ref readBytes));
            // Bytes 2 to 5 of the report are the baud rate. The next checks compare them with
            // GetBaudrate's output and with bytes 1 to 4 of the bus parameters.
            Assert.Equal(new byte[] { 0, 126, 0x00, 0x16, 0xE3, 0x60, 2, 2 }, report);
            Assert.Equal(0, pb.GetBaudrate(null, baud, ref readBytes));
            Assert.Equal(report[2..6], baud);
            Assert.Equal(0, pb.GetBusParams(null, bus, ref readBytes));
            // readBytes shows that GetBusParams filled the whole 20-byte buffer.
            Assert.Equal(20, readBytes);
            Assert.Equal(baud, bus[1..5]);
        }

        [Fact]
        public void UsbInfoAddressAndFill()
        {
            S7DWPlant.Reset();
            // AddUsbDevice returns the device whose Address and Buffer are used below. Both
            // devices share vendor and product ids and differ only in serial, so every lookup must
            // match the serial.
            S7DWUsbDevice first = S7DWPlant.AddUsbDevice(0x908, 0x4, "SN-1", "Prommer", 0x0200, 1);
            S7DWUsbDevice second = S7DWPlant.AddUsbDevice(0x908, 0x4, "SN-2", "Adapter", 0x0110, 2);
            S7Usb usb = new S7Usb("S7USB");
            int vendorId = 0, productId = 0;
            string serial = null, name = null;
            byte[] release = null;
            byte protocol = 0;
            Assert.Equal(0, usb.GetDetailedInfo(null, second.Address, ref vendorId, ref productId, ref serial, ref name, ref release, ref protocol));
            Assert.Equal("SN-2", serial);
            Assert.Equal("Adapter", name);
            byte address = 0;
            // The lookup by vendor id, product id and serial must give the second device's
            // address, not that of the first device with the same ids.
            Assert.Equal(0, usb.GetDeviceAddress(null, 0x908, 0x4, "SN-2", ref address));
            Assert.Equal(second.Address, address);
            OamS7USBAddress found = new OamS7USBAddress { VendorId = 0x908, ProductId = 0x4, SerialNumber = "SN-2" };
            // The overload that takes an OamS7USBAddress looks the device up by the same three
            // fields. The same address is then passed to ShowLocation.
            Assert.Equal(0, usb.GetDeviceAddress(null, found));
            Assert.Equal(0, usb.ShowLocation(found, 1));

            OamS7USBAddress usbAddress = new OamS7USBAddress();
            S7USBNode node = new S7USBNode { Address = new SPS7Address { RemoteStationAddress = usbAddress } };
            // FillUsbNode decodes a device buffer into the node. The name goes to DeviceNameInt,
            // the serial to the OamS7USBAddress set as RemoteStationAddress, and release 0x0200 to
            // DeviceReleaseInt as { 2, 0 }.
            Assert.Equal(0, usb.FillUsbNode(node, first.Buffer));
            Assert.Equal("Prommer", node.DeviceNameInt);
            Assert.Equal("SN-1", usbAddress.SerialNumber);
            Assert.Equal(new byte[] { 2, 0 }, node.DeviceReleaseInt);
            // A 3-byte buffer gives NoMoreLocalMemoryResource. The checks after it show that the
            // node keeps the values from the earlier fill.
            Assert.Equal((int)OamInternalErrorCode.NoMoreLocalMemoryResource, usb.FillUsbNode(node, new byte[3]));
            Assert.Equal("Prommer", node.DeviceNameInt);
            Assert.Equal("SN-1", usbAddress.SerialNumber);
        }

        [Fact]
        public void UsbErrors()
        {
            S7DWPlant.Reset();
            S7DWPlant.AddUsbDevice(0x908, 0x4, "SN-1", "Prommer", 0x0200, 1);
            int vendorId = 0, productId = 0;
            string serial = null, name = null;
            byte[] release = null;
            byte protocol = 0, address = 0;
            // An S7Usb built with an empty name returns UsbDeviceNameEmpty, even though a device
            // exists in the plant.
            Assert.Equal((int)OamInternalErrorCode.UsbDeviceNameEmpty, new S7Usb("").GetDetailedInfo(null, 1, ref vendorId, ref productId, ref serial, ref name, ref release, ref protocol));
            // No device has serial SN-9, so the lookup fails with UsbDeviceNotFound.
            Assert.Equal((int)OamInternalErrorCode.UsbDeviceNotFound, new S7Usb("S7USB").GetDeviceAddress(null, 0x908, 0x4, "SN-9", ref address));
        }
    }
}
