/*
 * Tests opening S7Conn connections to stations of every address kind in the S7DWPlant simulation,
 * and also checks the EndianBuffer byte-order helpers. A station is registered in the plant with
 * an Internal…Address, and the connection is given the matching medium or address object. Open
 * fails when no station matches, as MPI address 3 shows. OpenClose returns Open's code after
 * closing and disposing the connection. OpenMpiStation resets the plant, adds one MPI station and
 * returns an open connection, which the caller must close and dispose.
 */
using System;
using System.Net;
using Siemens.Automation.OnlineAccess.ConvertEndian;
using Siemens.Automation.OnlineAccess.OnlineInterface;
using Siemens.Automation.OnlineAccess.S7DosWrapper;
using Siemens.Automation.OnlineAccess.S7SDDnet;
using Xunit;

namespace S7SDDnet.Tests
{
    public class ConnectTests
    {
        /// <summary>
        /// Builds the address of an MPI station at rack 0, slot 2, on resource 1.
        /// ConnectionServicesTests uses it too.
        /// </summary>
        internal static SPS7Address MpiStation(int mpi)
        {
            return new SPS7Address { ResourceId = 1, Rack = 0, Slot = 2, RemoteStationAddress = new OamMpiAddress { MpiAddress = mpi } };
        }

        /// <summary>
        /// The plant is reset before the station is added, so stations added earlier by the calling
        /// test are gone. The returned connection is open and belongs to the caller.
        /// </summary>
        internal static S7Conn OpenMpiStation(int mpi, out S7DWStation station)
        {
            S7DWPlant.Reset();
            station = S7DWPlant.AddStation(new InternalMpiAddress((byte) mpi));
            S7Conn conn = new S7Conn("S7ONLINE", MpiStation(mpi));
            Assert.Equal(0, conn.Open(1, 1, 0));
            return conn;
        }

        /// <summary>
        /// Close is asserted only when Open returned 0. Dispose runs in both cases. The Open code
        /// is returned for the caller to assert on.
        /// </summary>
        private static int OpenClose(IOamAddress address)
        {
            S7Conn conn = new S7Conn("S7ONLINE", address);
            int ret = conn.Open(1, 1, 0);
            if (ret == 0)
            {
                Assert.Equal(0, conn.Close(null));
            }
            conn.Dispose();
            return ret;
        }

        /// <summary>
        /// An address that reports only its family, AdaptorAccess. LockModeAndAddressErrors passes
        /// it to SetAddress, which refuses it.
        /// </summary>
        private class AdaptorAddress : IOamAddress
        {
            public OamAddressFamily Family { get { return OamAddressFamily.AdaptorAccess; } }
        }

        [Fact]
        public void EndianBuffersKeepTheirByteOrder()
        {
            // The same writes run for a little-endian buffer and a big-endian one. Only the stored
            // byte order of the int differs; the size and the values read back are the same.
            foreach (bool little in new[] { true, false })
            {
                EndianBuffer buffer = EndianBuffer.CreateBuffer(little);
                buffer.WriteInt32(0x01020304);
                buffer.WriteFloat32(1.5f);
                buffer.WriteStringZero8("S7");
                buffer.WriteByteArray(new byte[] { 9, 8 });
                byte[] expectInt = little ? new byte[] { 4, 3, 2, 1 } : new byte[] { 1, 2, 3, 4 };
                Assert.Equal(expectInt, buffer.Buffer[0..4]);
                // Size 13 is 4 bytes for the int, 4 for the float, 3 for "S7" with its terminating
                // zero, and 2 array bytes.
                Assert.Equal(13, buffer.Size);
                // Reads start where Pos points, so Pos is set back to 0. The values then come back
                // in the order they were written.
                buffer.Pos = 0;
                Assert.Equal(0x01020304, buffer.ReadInt32());
                Assert.Equal(1.5f, buffer.ReadFloat32());
                Assert.Equal("S7", buffer.ReadStringZero8());
                Assert.Equal((byte) 9, buffer.ReadUInt8());
            }
        }

        [Fact]
        public void OpenReadStateClose()
        {
            S7DWPlant.Reset();
            S7DWPlant.AddStation(new InternalMpiAddress(2));
            S7Conn conn = new S7Conn("S7ONLINE", MpiStation(2));
            Assert.Equal(0, conn.Open(1, 1, 0));
            // StartStateWatch updates LastState. A newly added station reports RUN.
            Assert.Equal(0, conn.StartStateWatch());
            Assert.Equal(OamRemoteCondition.STATE_RUN, conn.LastState);
            Assert.Equal(0, conn.Close(null));
            conn.Dispose();
            // A connection built with a null name is disposed without ever being opened.
            new S7Conn(null, MpiStation(2)).Dispose();
            // No station has MPI address 3, so Open returns a non-zero code and OpenClose skips
            // Close.
            Assert.NotEqual(0, OpenClose(MpiStation(3)));
        }

        [Fact]
        public void EachAddressFamilyOpensItsStation()
        {
            S7DWPlant.Reset();
            byte[] mac = { 8, 0, 6, 1, 2, 3 };
            IPAddress ip = IPAddress.Parse("127.0.0.5");
            IPAddress mask = IPAddress.Parse("255.0.0.0");
            // Adds one station for each address kind. PB 6 is the only station that Softbus
            // address 6 can reach. The single IP station is opened three ways: with a mask, with a
            // mask and a subnet id, and with the bare address.
            S7DWPlant.AddStation(new InternalMpiAddress(2));
            S7DWPlant.AddStation(new InternalPbAddress(4));
            S7DWPlant.AddStation(new InternalPbAddress(6));
            S7DWPlant.AddStation(new InternalIpAddress(ip.GetAddressBytes()));
            S7DWPlant.AddStation(new InternalMacAddress(mac));
            S7DWPlant.AddStation(new InternalUsbAddress(0x908, 4, "SN1"));
            S7DWPlant.AddStation(new InternalSinautWanAddress(9));
            IMediumAddress[] media =
            {
                new OamMpiAddress { MpiAddress = 2 },
                new OamProfibusAddress { ProfibusAddress = 4 },
                new OamSoftbusAddress { SoftbusAddress = 6 },
                new OamInternetProtocolAddress { InternetProtocolAddress = ip, LocalIpv4SubnetMask = mask },
                new OamInternetProtocolAddress { InternetProtocolAddress = ip, LocalIpv4SubnetMask = mask, SubnetId = new byte[] { 0, 1, 0, 0, 0, 2 } },
                new OamMacAddress { MacAddress = mac },
                new OamS7USBAddress { VendorId = 0x908, ProductId = 4, SerialNumber = "SN1" },
                new OamSinautWanAddress { WanAddress = 9 },
                new OamInternetProtocolAddress { InternetProtocolAddress = ip },
            };
            // Each medium is wrapped in an SPS7Address, and opening then closing it must return 0.
            foreach (IMediumAddress medium in media)
            {
                Assert.Equal(0, OpenClose(new SPS7Address { ResourceId = 1, Slot = 2, RemoteStationAddress = medium }));
            }
            // A DP slave at PROFIBUS 4 opens both in S7 form, with rack and slot, and in Api/Scl
            // form.
            Assert.Equal(0, OpenClose(new DpSlaveAddress { IsS7Address = true, Rack = 0, Slot = 2, RemoteStationAddress = new OamProfibusAddress { ProfibusAddress = 4 } }));
            Assert.Equal(0, OpenClose(new DpSlaveAddress { Api = 0, Scl = 1, RemoteStationAddress = new OamProfibusAddress { ProfibusAddress = 4 } }));
            // media[3] is the IP address with a mask and media[8] is the bare IP address. A
            // PnioAddress opens with either one.
            Assert.Equal(0, OpenClose(new PnioAddress { RemoteStationAddress = media[3], Endpoint = new PnioEndpoint { DeviceId = 1, ManufactureId = 42, LocalIndex = 0 } }));
            Assert.Equal(0, OpenClose(new PnioAddress { RemoteStationAddress = media[8], Endpoint = new PnioEndpoint { DeviceId = 1, ManufactureId = 42, LocalIndex = 0 } }));
            Assert.Equal(0, OpenClose(new EthernetDiscoverAddress { RemoteStationAddress = new OamMacAddress { MacAddress = mac } }));
        }

        [Fact]
        public void RoutedAndGatewayAddressesOpen()
        {
            S7DWPlant.Reset();
            S7DWPlant.AddStation(new InternalMpiAddress(2));
            S7DWStation slave = S7DWPlant.AddStation(new InternalPbAddress(5));
            // The target is PROFIBUS station 5, reached through MPI station 2 as the next gateway.
            SPS7Address routed = new SPS7Address { ResourceId = 1, Slot = 2, RemoteStationAddress = new OamProfibusAddress { ProfibusAddress = 5 }, NextS7GatewayAddress = new OamMpiAddress { MpiAddress = 2 } };
            Assert.Equal(0, OpenClose(routed));
            // The plant has no MPI station 7, so the same routed address now fails to open.
            routed.NextS7GatewayAddress = new OamMpiAddress { MpiAddress = 7 };
            Assert.NotEqual(0, OpenClose(routed));
            // A DP slave routed over PROFIBUS is found at its PROFIBUS address.
            Assert.Equal(0, OpenClose(new DpSlaveAddress { RemoteStationAddress = new OamProfibusAddress { ProfibusAddress = 5 }, NextS7GatewayAddress = new OamMpiAddress { MpiAddress = 2 } }));
            // Here the gateway is a whole SPS7Address given as RemoteDatasetGateway, instead of a
            // NextS7GatewayAddress.
            DpSlaveAddress behindGateway = new DpSlaveAddress { RemoteStationAddress = new OamProfibusAddress { ProfibusAddress = 5 }, RemoteDatasetGateway = MpiStation(2) };
            Assert.Equal(0, OpenClose(behindGateway));
            // These are set on the plant's station after it was added. A connection opened
            // afterwards still reports them through its DptSubnet and DptErrorCode2 properties.
            slave.DptSubnet = 3;
            slave.DptErrorCode2 = 7;
            S7Conn conn = new S7Conn("S7ONLINE", behindGateway);
            Assert.Equal(0, conn.Open(1, 1, 0));
            Assert.Equal(3, conn.DptSubnet);
            Assert.Equal(7, conn.DptErrorCode2);
            conn.Dispose();
        }

        [Fact]
        public void LockModeAndAddressErrors()
        {
            S7DWPlant.Reset();
            S7DWPlant.AddStation(new InternalMpiAddress(2));
            S7Conn conn = new S7Conn("S7ONLINE", MpiStation(2));
            // The connection is opened in OamOpenAsyncLockRead_IND mode. In this mode both SZL
            // reads below return 0x5005 instead of data.
            Assert.Equal(0, conn.Open(1, 1, OamConnectionOpenModes.OamOpenAsyncLockRead_IND));
            byte[] result = new byte[256];
            long readBytes = 0;
            Assert.Equal(0x5005, conn.ReadSzl(null, 0x424, 0, ref result, ref readBytes));
            Assert.Equal(0x5005, conn.ReadSzlObject(null, new SystemStateRecord { SzlId = 0x424 }, ref result));
            // SetAddress gives the same code, 20755, for a null address and for an AdaptorAccess
            // address.
            Assert.Equal(20755, conn.SetAddress(null));
            Assert.Equal(20755, conn.SetAddress(new AdaptorAddress()));
            conn.Dispose();
        }
    }
}
