/*
 * Tests the S7Dataset record services against the S7DWPlant simulation: DP records by slot and
 * index, PNIO records, and records sent to an Ethernet node by MAC. OpenDpSlave resets the plant,
 * adds one PROFIBUS station and opens a DpSlaveAddress connection to it. Each test takes the
 * connection's Dataset and disposes the connection through using.
 */
using System;
using Siemens.Automation.OnlineAccess.OnlineInterface;
using Siemens.Automation.OnlineAccess.S7DosWrapper;
using Siemens.Automation.OnlineAccess.S7SDDnet;
using Xunit;

namespace S7SDDnet.Tests
{
    public class DatasetTests
    {
        private static S7Conn OpenDpSlave(byte address)
        {
            S7DWPlant.Reset();
            S7DWPlant.AddStation(new InternalPbAddress(address));
            // The address holds only a resource and a PROFIBUS address, with no rack or slot.
            S7Conn conn = new S7Conn("S7ONLINE", new DpSlaveAddress { ResourceId = 1, RemoteStationAddress = new OamProfibusAddress { ProfibusAddress = address } });
            Assert.Equal(0, conn.Open(1, 1, 0));
            return conn;
        }

        [Fact]
        public void DpWriteThenRead()
        {
            using S7Conn conn = OpenDpSlave(5);
            S7Dataset ds = conn.Dataset;
            // Writes three bytes to slot 1, index 2. The read reports 3 in readBytes even though
            // its buffer has room for 8.
            Assert.Equal(0, ds.WriteDptDataset(null, 1, 2, new byte[] { 1, 2, 3 }, 0));
            byte[] buffer = new byte[8];
            long readBytes = 0;
            Assert.Equal(0, ds.ReadDptDataset(null, 1, 2, buffer, ref readBytes));
            Assert.Equal(3, readBytes);
            Assert.Equal(new byte[] { 1, 2, 3 }, buffer[..3]);

            // The DptDataset overloads carry slot, index and record in one object. The read fills
            // Record and reports the length in ReadBytesInt.
            Assert.Equal(0, ds.WriteDptDataset(null, new DptDataset { Slot = 1, Index = 3, Record = new byte[] { 9, 8 } }, 0));
            DptDataset read = new DptDataset { Slot = 1, Index = 3, Record = new byte[4] };
            Assert.Equal(0, ds.ReadDptDataset(null, read));
            Assert.Equal(2, read.ReadBytesInt);
            Assert.Equal(new byte[] { 9, 8 }, read.Record[..2]);
        }

        [Fact]
        public void DpRefusedAndMissing()
        {
            using S7Conn conn = OpenDpSlave(6);
            S7Dataset ds = conn.Dataset;
            long readBytes = 0;
            // Slot 256 gives WrongParameter.
            Assert.Equal((int)ErrorCode.WrongParameter, ds.ReadDptDataset(null, 256, 1, new byte[4], ref readBytes));
            // A 241-byte record gives BufferTooSmall.
            Assert.Equal((int)ErrorCode.BufferTooSmall, ds.WriteDptDataset(null, 1, 1, new byte[241], 0));
            // Index 9 was never written, so reading it fails.
            Assert.NotEqual(0, ds.ReadDptDataset(null, 1, 9, new byte[4], ref readBytes));
        }

        [Fact]
        public void PnioWriteReadTooSmall()
        {
            using S7Conn conn = OpenDpSlave(7);
            S7Dataset ds = conn.Dataset;
            byte[] record = { 1, 2, 3, 4, 5, 6, 7, 8 };
            Assert.Equal(0, ds.WritePnioDataset(null, 1, 0x8000, 0x10, record));
            byte[] buffer = new byte[8];
            long readBytes = 0;
            Assert.Equal(0, ds.ReadPnioDataset(null, 1, 0x8000, 0x10, buffer, ref readBytes));
            Assert.Equal(record, buffer);
            // The 4-byte buffer is smaller than the 8-byte record stored at this slot and index,
            // so the read returns ResultBufferTooSmall.
            Assert.Equal((int)ErrorCode.ResultBufferTooSmall, ds.ReadPnioDataset(null, 1, 0x8000, 0x10, new byte[4], ref readBytes));
        }

        [Fact]
        public void IeWriteReadByMac()
        {
            S7DWPlant.Reset();
            byte[] mac = { 0x08, 0x00, 0x06, 0x01, 0x02, 0x03 };
            S7DWPlant.AddEthernetNode(mac, System.Net.IPAddress.Parse("127.0.0.7"), System.Net.IPAddress.Parse("255.0.0.0"), "node", "type");
            // This S7Dataset is built without a connection. Each call picks the node by the MAC
            // address passed to it.
            S7Dataset ds = new S7Dataset();
            OamMacAddress address = new OamMacAddress { MacAddress = mac };
            Assert.Equal(0, ds.WriteIeDataset(null, address, 2, 5, new byte[] { 7, 7, 1 }, 0));
            byte[] buffer = new byte[3];
            long readBytes = 0;
            Assert.Equal(0, ds.ReadIeDataset(null, address, 2, 5, 0, ref buffer, ref readBytes));
            Assert.Equal(new byte[] { 7, 7, 1 }, buffer);
        }
    }
}
