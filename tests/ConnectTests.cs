using System;
using Siemens.Automation.OnlineAccess.OnlineInterface;
using Siemens.Automation.OnlineAccess.S7DosWrapper;
using Siemens.Automation.OnlineAccess.S7SDDnet;
using Xunit;

namespace S7SDDnet.Tests
{
    public class ConnectTests
    {
        internal static SPS7Address MpiStation(int mpi)
        {
            return new SPS7Address { ResourceId = 1, Rack = 0, Slot = 2, RemoteStationAddress = new OamMpiAddress { MpiAddress = mpi } };
        }

        [Fact]
        public void OpenReadStateClose()
        {
            S7DWPlant.Reset();
            S7DWPlant.AddStation(new InternalMpiAddress(2));
            S7Conn conn = new S7Conn("S7ONLINE", MpiStation(2));
            Assert.Equal(0, conn.Open(1, 1, 0));
            Assert.Equal(0, conn.StartStateWatch());
            Assert.Equal(OamRemoteCondition.STATE_RUN, conn.LastState);
            Assert.Equal(0, conn.Close(null));
            conn.Dispose();
        }

        [Fact]
        public void OpenFailsWithoutStation()
        {
            S7DWPlant.Reset();
            S7Conn conn = new S7Conn("S7ONLINE", MpiStation(3));
            Assert.NotEqual(0, conn.Open(1, 1, 0));
            conn.Dispose();
        }
    }
}
