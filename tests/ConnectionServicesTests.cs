/*
 * Tests services on an open S7Conn against stations in the S7DWPlant simulation. These are
 * password legitimation, target passwords, domain download and upload, user program loading, PI
 * services, the DB info block, and the transfer counters. Most tests get their connection from
 * ConnectTests.OpenMpiStation, each at its own MPI address, and close and dispose it at the end.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Siemens.Automation.OnlineAccess.OnlineInterface;
using Siemens.Automation.OnlineAccess.S7DosWrapper;
using Siemens.Automation.OnlineAccess.S7SDDnet;
using Xunit;

namespace S7SDDnet.Tests
{
    public class ConnectionServicesTests
    {
        [Fact]
        public void PasswordAndLegitimation()
        {
            S7DWPlant.Reset();
            S7DWStation station = S7DWPlant.AddStation(new InternalMpiAddress(2));
            // Because the station has a password, the connection is not legitimated after Open.
            station.Password = "secret";
            S7Conn conn = new S7Conn("S7ONLINE", ConnectTests.MpiStation(2));
            Assert.Equal(0, conn.Open(1, 1, 0));
            Assert.False(conn.IsLegitimated);
            // An empty password and the nine-character one are both refused with 20754. A wrong
            // password that passes those checks gives 20504 instead.
            Assert.Equal(20754, conn.SetPassword("", 1));
            Assert.Equal(20754, conn.SetPassword("123456789", 1));
            Assert.Equal(20504, conn.SetPassword("wrong", 1));
            // ReadLegitimationFromSzl refreshes IsLegitimated from the station. After the failed
            // SetPassword calls the flag stays false.
            Assert.Equal(0, conn.ReadLegitimationFromSzl());
            Assert.False(conn.IsLegitimated);
            Assert.Equal(0, conn.SetPassword("secret", 1));
            Assert.True(conn.IsLegitimated);
            // ResetLegitimationState clears only the flag on the connection. The read from the
            // station afterwards sets it back to true after the successful SetPassword.
            conn.ResetLegitimationState();
            Assert.False(conn.IsLegitimated);
            Assert.Equal(0, conn.ReadLegitimationFromSzl());
            Assert.True(conn.IsLegitimated);

            // The bool selects one of two target password slots, and each slot keeps its own
            // value.
            Assert.Equal(0, conn.SetTargetPassword("target", false));
            Assert.Equal(0, conn.SetTargetPassword("deflt", true));
            // The buffer has 8 bytes and the shorter passwords leave zero bytes behind them. Those
            // zeros are trimmed before comparing.
            byte[] buffer = new byte[8];
            Assert.Equal(0, conn.GetTargetPassword(buffer, false));
            Assert.Equal("target", Encoding.ASCII.GetString(buffer).TrimEnd('\0'));
            Assert.Equal(0, conn.GetTargetPassword(buffer, true));
            Assert.Equal("deflt", Encoding.ASCII.GetString(buffer).TrimEnd('\0'));
            // Clearing needs the password of the selected slot. "deflt" belongs to the other slot,
            // so the call gives 20504.
            Assert.Equal(20504, conn.ClearTargetPassword("deflt", 0, false));
            Assert.Equal(0, conn.ClearTargetPassword("target", 0, false));
            conn.Close(null);
            conn.Dispose();
        }

        [Fact]
        public void DomainRoundTrip()
        {
            S7DWStation station;
            S7Conn conn = ConnectTests.OpenMpiStation(3, out station);
            byte[] domain = { 1, 2, 3, 4, 5 };
            // Downloads five bytes as domain DOM1. The two uploads below read them back, first
            // into a buffer and then into a file.
            Assert.Equal(0, conn.DownloadDomain(null, "DOM1", domain, null, 0));
            byte[] back = new byte[16];
            long read = 0;
            Assert.Equal(0, conn.UploadDomain(null, "DOM1", back, 0, ref read));
            // read holds the uploaded byte count, so only that many bytes of the 16-byte buffer
            // are compared.
            Assert.Equal(domain, back.Take((int) read).ToArray());
            string file = Path.GetTempFileName();
            // The file overload writes the uploaded domain to the given path. The file is then
            // compared byte for byte and deleted.
            Assert.Equal(0, conn.UploadDomain(null, "DOM1", file, 100, 0, ref read));
            Assert.Equal(domain, File.ReadAllBytes(file));
            File.Delete(file);
            conn.Close(null);
            conn.Dispose();
        }

        /// <summary>
        /// Wraps an Mc7.Build binary of the given block type and number in an OamBlock. The
        /// header's TotalLength is set to the binary's length.
        /// </summary>
        private static OamBlock Block(byte type, int number)
        {
            byte[] binary = Mc7.Build(type, number, new byte[] { 0x70, 0x0B, 0x00, 0x02 });
            return new OamBlock { LoadableBinary = binary, Header = new OnlineBlockHeader { TotalLength = binary.Length } };
        }

        [Fact]
        public void UserProgramIsLoaded()
        {
            S7DWStation station;
            S7Conn conn = ConnectTests.OpenMpiStation(4, out station);
            BlockCollection program = new BlockCollection { Block(Mc7.FC, 1), Block(Mc7.DB, 2) };
            // After loading, DirAllBlocks lists both blocks, with DB:2 before FC:1, which is the
            // reverse of the order they were given in.
            Assert.Equal(0, conn.LoadUserProgramm(null, program, 0));
            BlockDirectory directory = new BlockDirectory();
            IOamBlock[][] rows = null;
            Assert.Equal(0, conn.Block.DirAllBlocks(directory, S7BlockType.AllBlocks, ref rows));
            Assert.Equal(new[] { "DB:2", "FC:1" }, directory.Blocks.Select(b => b.Type + ":" + b.Number).ToArray());
            // The second block is 40 zero bytes with no header, and the whole load returns 20754.
            BlockCollection broken = new BlockCollection { Block(Mc7.FC, 3), new OamBlock { LoadableBinary = new byte[40] } };
            Assert.Equal(20754, conn.LoadUserProgramm(null, broken, 0));
            conn.Close(null);
            conn.Dispose();
        }

        [Fact]
        public void PiServiceStopsAndStarts()
        {
            S7DWStation station;
            S7Conn conn = ConnectTests.OpenMpiStation(5, out station);
            byte[] result = new byte[4];
            // PI_STOP on P_PROGRAM puts the station into STOP, which StartStateWatch then reports
            // through LastState. PI_START brings it back to RUN.
            Assert.Equal(0, conn.PiService(null, S7DWConn.PI_STOP, "P_PROGRAM", null, ref result));
            Assert.Equal(0, conn.StartStateWatch());
            Assert.Equal(OamRemoteCondition.STATE_STOP, conn.LastState);
            Assert.Equal(0, conn.PiService(null, S7DWConn.PI_START, "P_PROGRAM", null, ref result));
            Assert.Equal(0, conn.StartStateWatch());
            Assert.Equal(OamRemoteCondition.STATE_RUN, conn.LastState);
            // A PI service name the station does not know returns a non-zero code.
            Assert.NotEqual(0, conn.PiService(null, S7DWConn.PI_START, "_NOSUCH", null, ref result));
            conn.Close(null);
            conn.Dispose();
        }

        [Fact]
        public void DbInfoBlockAndCounters()
        {
            S7DWStation station;
            S7Conn conn = ConnectTests.OpenMpiStation(6, out station);
            byte[] info = { 9, 8, 7 };
            Assert.Equal(0, conn.SetDbInfoBlock(info));
            byte[] back = null;
            Assert.Equal(0, conn.GetDbInfoBlock(ref back));
            Assert.Equal(info, back);
            // AddBytes accumulates: 10 plus 5 gives a TransferedBytes of 15.
            // SetTransferedBytesNull sets it back to 0.
            conn.AddBytes(10);
            conn.AddBytes(5);
            Assert.Equal(15, conn.TransferedBytes);
            conn.SetTransferedBytesNull();
            Assert.Equal(0, conn.TransferedBytes);
            // HasResources follows the station's flag in the plant as it is when the call is made.
            station.HasResources = false;
            Assert.False(conn.HasResources());
            conn.Close(null);
            conn.Dispose();
        }
    }
}
