/*
 * Drives PLC services over an MPI connection to simulated station 2, opened with
 * ConnectTests.OpenMpiStation: clock, message switching and acknowledgement, test contracts, and
 * node control. Each test opens its own connection and disposes it at the end.
 */
using System;
using Siemens.Automation.OnlineAccess.OnlineInterface;
using Siemens.Automation.OnlineAccess.S7DosWrapper;
using Siemens.Automation.OnlineAccess.S7SDDnet;
using Xunit;

namespace S7SDDnet.Tests
{
    public class PlcTests
    {
        /// <summary>
        /// Packs each id as a 4-byte field with only the low byte written at offset 3, so ids must
        /// fit in a byte. For example, Ids(5, 6) gives {0,0,0,5, 0,0,0,6}.
        /// </summary>
        private static byte[] Ids(params uint[] ids)
        {
            byte[] b = new byte[4 * ids.Length];
            for (int i = 0; i < ids.Length; i++)
            {
                b[4 * i + 3] = (byte) ids[i];
            }
            return b;
        }

        [Fact]
        public void ClockReadsBackTheTimeSet()
        {
            S7DWStation station;
            S7Conn conn = ConnectTests.OpenMpiStation(2, out station);
            uint n = 0;
            byte[] read = new byte[8];
            // 2024-02-29 13:45:30.123, a Thursday (weekday 5)
            Assert.Equal(0, conn.Plc.SetPlcTime(new byte[] { 0x24, 0x02, 0x29, 0x13, 0x45, 0x30, 0x12, 0x35 }, 8));
            Assert.Equal(0, conn.Plc.GetPlcTime(read, ref n));
            Assert.Equal(8u, n);
            // The six date and time bytes come back exactly as set.
            Assert.Equal(new byte[] { 0x24, 0x02, 0x29, 0x13, 0x45, 0x30 }, read[..6]);
            Assert.Equal(5, read[7] & 15);

            // a later set wins: 1998-07-01 08:00:00.000, a Wednesday (weekday 4), with flags
            Assert.Equal(0, conn.Plc.SetPlcTimeAndState(new byte[] { 0x98, 0x07, 0x01, 0x08, 0, 0, 0, 0 }, 8, 3));
            read = new byte[12];
            Assert.Equal(0, conn.Plc.GetPlcTimeAndState(read, ref n, 1));
            Assert.Equal(12u, n);
            Assert.Equal(new byte[] { 0x98, 0x07, 0x01, 0x08, 0x00, 0x00 }, read[..6]);
            // The last byte was set to 0, yet its low nibble reads 4, so the station works out the
            // weekday from the date rather than copying it.
            Assert.Equal(4, read[7] & 15);
            // The extended read returns 12 bytes, and byte 11 reads 1 here.
            Assert.Equal(1, read[11]);

            // The second byte, 0x13, is month 13 in the BCD layout above and is rejected with
            // 20754. An empty or null buffer gives 22.
            Assert.Equal(20754, conn.Plc.SetPlcTime(new byte[] { 0x24, 0x13, 0x01, 0, 0, 0, 0, 0 }, 8));
            Assert.Equal(22, conn.Plc.SetPlcTime(new byte[0], 0));
            Assert.Equal(22, conn.Plc.GetPlcTime(null, ref n));
            conn.Dispose();
        }

        [Fact]
        public void PmcMessagesSwitchedThenAcknowledged()
        {
            S7DWStation station;
            S7Conn conn = ConnectTests.OpenMpiStation(2, out station);
            byte[] result = null;
            // The result holds one byte per call: 0 after the call with first argument 0 for id 5,
            // and 1 after the call with first argument 1 for id 6.
            Assert.Equal(0, conn.Pmc.PmcMsgOnOff(0, 1, new uint[] { 5 }, ref result));
            Assert.Equal(new byte[] { 0 }, result);
            result = null;
            Assert.Equal(0, conn.Pmc.PmcMsgOnOff(1, 1, new uint[] { 6 }, ref result));
            Assert.Equal(new byte[] { 1 }, result);
            result = null;
            // an id switched off is not acknowledged
            Assert.Equal(0, conn.Pmc.PmcMsgAck(1, null, Ids(5, 6), ref result));
            // The acknowledge result has one byte per id in Ids order: 0 for id 5 and 3 for id 6.
            // PmcUpdate for id 6 alone also reads 3.
            Assert.Equal(new byte[] { 0, 3 }, result);
            result = null;
            Assert.Equal(0, conn.Pmc.PmcUpdate(null, Ids(6), ref result));
            Assert.Equal(new byte[] { 3 }, result);

            result = null;
            Assert.Equal(0, conn.Pmc.PmcMsgMode("HMI", null, new byte[] { 1, 2 }, ref result));
            result = null;
            Assert.Equal(0, conn.Pmc.PmcMsgMode("ENG", null, new byte[] { 2, 3 }, ref result));
            // After two clients, "HMI" and then "ENG", each set a mode, the second call's result
            // is {2, 1}.
            Assert.Equal(new byte[] { 2, 1 }, result);

            // An empty id list, a null id list or an empty client name each give 22.
            Assert.Equal(22, conn.Pmc.PmcUpdate(null, new byte[0], ref result));
            Assert.Equal(22, conn.Pmc.PmcMsgAck(1, null, null, ref result));
            Assert.Equal(22, conn.Pmc.PmcMsgMode("", null, new byte[] { 1 }, ref result));
            conn.Dispose();
        }

        [Fact]
        public void TestContractsCreatedListedReadDeleted()
        {
            S7DWStation station;
            S7Conn conn = ConnectTests.OpenMpiStation(2, out station);
            byte number = 0;
            byte[] result = null;
            Assert.Equal(0, conn.Debug.CreateTestContract(null, 1, 7, ref number, new byte[] { 0xAA }, ref result));
            // Contract numbers are handed out from 1 in creation order.
            Assert.Equal(1, number);
            Assert.Equal(0, conn.Debug.CreateTestContract(null, 1, 8, ref number, new byte[] { 0xBB }, ref result));
            Assert.Equal(2, number);
            byte[] dir = null;
            Assert.Equal(0, conn.Debug.DirAllTestContracts(null, ref dir));
            // The directory starts with the contract count: 2 here, 1 after contract 1 is deleted
            // (with 2 left), and 0 after both are deleted.
            Assert.Equal(new byte[] { 2, 1, 2, 2 }, dir);

            Assert.Equal(0, conn.Debug.CpuManageTestContract(null, OperationType.StartCommand, new byte[] { 1 }));
            result = null;
            Assert.Equal(0, conn.Debug.ReadTestContract(null, 1, 1, ref result));
            // The read result carries the 7 passed when contract 1 was created and its 0xAA
            // payload.
            Assert.Equal(new byte[] { 1, 1, 1, 7, 1, 0, 1, 0xAA }, result);

            Assert.Equal(0, conn.Debug.DeleteTestContract(1));
            dir = null;
            Assert.Equal(0, conn.Debug.DirAllTestContracts(null, ref dir));
            Assert.Equal(new byte[] { 1, 2 }, dir);
            byte id = 1;
            // Recreating with id 1 after its deletion gives id 1 again.
            Assert.Equal(0, conn.Debug.RecreateContract(null, ref id, ref result));
            Assert.Equal(1, id);

            Assert.Equal(0, conn.Debug.CpuDeleteTestContract(null, new byte[] { 1, 2 }));
            dir = null;
            Assert.Equal(0, conn.Debug.DirAllTestContracts(null, ref dir));
            Assert.Equal(new byte[] { 0, 0 }, dir);
            // Once all contracts are deleted, reading contract 1 gives 20781.
            Assert.Equal(20781, conn.Debug.ReadTestContract(null, 1, 1, ref result));
            conn.Dispose();
        }

        [Fact]
        public void NodeControlChangesTheStation()
        {
            S7DWStation station;
            S7Conn conn = ConnectTests.OpenMpiStation(2, out station);
            Assert.Equal(0, conn.Node.Boot(0));
            // A connection with an empty device name, never opened, gives 68 on Boot.
            Assert.Equal(68, new S7Conn("", ConnectTests.MpiStation(2)).Node.Boot(0));

            Assert.Equal(0, conn.Node.StopNode());
            // StartStateWatch refreshes LastState, so it is called after each stop or start before
            // LastState is checked.
            Assert.Equal(0, conn.StartStateWatch());
            Assert.Equal(OamRemoteCondition.STATE_STOP, conn.LastState);
            Assert.Equal(0, conn.Node.StartNode());
            Assert.Equal(0, conn.StartStateWatch());
            Assert.Equal(OamRemoteCondition.STATE_RUN, conn.LastState);

            byte state = 0;
            // The H variants report the station's resulting state through the ref byte.
            Assert.Equal(0, conn.Node.StartHNode(0, ref state));
            Assert.Equal(S7DWStation.STATE_RUN, state);
            Assert.Equal(0, conn.Node.StopHNode(1, ref state));
            Assert.Equal(S7DWStation.STATE_STOP, state);
            // Memory mode flag 7 is rejected with 22.
            Assert.Equal(22, conn.Node.MemMode(null, (OamMemModeFlag) 7));

            Assert.Equal(0, conn.Block.WriteBlock(null, OamBlockType.FC, 1, Mc7.Build(Mc7.FC, 1, new byte[] { 0x70, 0x00 }), OamBlockWriteFlags.None));
            Assert.Equal(0, conn.Node.ClearRemoteMC());
            IOamBlock[][] rows = null;
            // After FC 1 is written and the card is cleared, listing all blocks returns 276 rather
            // than 0.
            Assert.Equal(276, conn.Block.DirAllBlocks(new BlockDirectory(), S7BlockType.AllBlocks, ref rows));
            conn.Dispose();
        }
    }
}
