/*
 * Exercises the block services of S7Conn.Block on an MPI station opened through
 * ConnectTests.OpenMpiStation, using MC7 images built by Mc7.Build. The tests write blocks and
 * list them by type, read them back, fetch the checksum list, delete blocks and link them in, and
 * check the error code returned for each bad request. Two tests issue mode-2 requests and wait on
 * callbacks installed on the static message loop. The header tests call the static S7Block helpers
 * with no connection at all.
 */
using System;
using System.Threading;
using Siemens.Automation.OnlineAccess.OnlineInterface;
using Siemens.Automation.OnlineAccess.S7DosWrapper;
using Siemens.Automation.OnlineAccess.S7SDDnet;
using Xunit;

namespace S7SDDnet.Tests
{
    public class BlockTests
    {
        [Fact]
        public void WriteListRead()
        {
            S7Conn conn = ConnectTests.OpenMpiStation(2, out S7DWStation station);
            S7Block block = conn.Block;
            IOamBlock[][] list = null;
            // Before anything is written, listing all blocks gives 276 rather than 0; the same
            // code comes back later for OBs once only a DB and an FC exist.
            Assert.Equal(276, block.DirAllBlocks(new BlockDirectory(), S7BlockType.AllBlocks, ref list));
            byte[] db1 = Mc7.Build(Mc7.DB, 1, new byte[] { 1, 2, 3, 4 });
            Assert.Equal(0, block.WriteOamBlock(null, new OamBlock { Type = OamBlockType.DB, Number = 1, LoadableBinary = db1 }, OamBlockWriteFlags.None));
            Assert.Equal(0, block.WriteBlock(null, OamBlockType.FC, 2, Mc7.Build(Mc7.FC, 2, new byte[8]), OamBlockWriteFlags.None));
            // Block number 70000 is refused with 20502, the same code that DeleteBlock and
            // CompareBlockHeader give for a bad number below.
            Assert.Equal(20502, block.WriteBlock(null, OamBlockType.FC, 70000, Mc7.Build(Mc7.FC, 2, new byte[8]), OamBlockWriteFlags.None));

            Assert.Equal(0, block.DirAllBlocks(new BlockDirectory(), S7BlockType.AllBlocks, ref list));
            // The list holds one array per block type found, DB first and then FC.
            Assert.Equal(2, list.Length);
            Assert.Equal(OamBlockType.DB, list[0][0].Type);
            Assert.Equal(OamBlockType.FC, list[1][0].Type);
            Assert.Equal(2, list[1][0].Number);
            list = null;
            // With the Db filter, list[1] is null and list[0] holds DB 1 alone.
            Assert.Equal(0, block.DirAllBlocks(new BlockDirectory(), S7BlockType.Db, ref list));
            Assert.Null(list[1]);
            IOamBlock dbEntry = Assert.Single(list[0]);
            Assert.Equal(1, dbEntry.Number);
            Assert.Equal(OamBlockLocation.Offline, dbEntry.Location);
            Assert.Equal(276, block.DirAllBlocks(new BlockDirectory(), S7BlockType.Ob, ref list));

            byte[] read = null;
            Assert.Equal(0, block.ReadOamBlock(null, dbEntry, ref read, OamBlockReadFlags.None));
            // Reading back the listed entry returns exactly the bytes written.
            Assert.Equal(db1, read);

            byte[] sums = new byte[0];
            uint readBytes = 0;
            Assert.Equal(0, block.GetAllBlocksForChecksum(ref sums, ref readBytes));
            OamBlockType type = default;
            int number = 0;
            OamBlockBitmaps bitmap = default;
            OamBlockLanguage language = default;
            // Index 1 of the checksum list gives FC 2, the block written after DB 1.
            Assert.Equal(0, S7Block.GetBlockInfo(sums, 1, ref type, ref number, ref bitmap, ref language));
            Assert.Equal(OamBlockType.FC, type);
            Assert.Equal(2, number);
            Assert.Equal(0, conn.Close(null));
            // After Close, the block service returns 20480, the code the stubs give when the
            // connection has no station.
            Assert.Equal(20480, conn.Block.GetAllBlocksForChecksum(ref sums, ref readBytes));
        }

        [Fact]
        public void WriteByMessagePostsProgress()
        {
            int progress = 0;
            ManualResetEventSlim done = new ManualResetEventSlim();
            // Both callbacks act only on request id 77, so messages for other requests neither set
            // the event nor change the progress value.
            MessageLoopTests.InitializeFresh((id, lParam) => { if (id == 77) done.Set(); }, (id, percent) => { if (id == 77) progress = percent; });
            S7Conn conn = ConnectTests.OpenMpiStation(2, out S7DWStation station);
            try
            {
                DynamicModeManager mode = new DynamicModeManager(2, 77, 1, 0);
                Assert.Equal(0, conn.Block.WriteBlock(mode, OamBlockType.DB, 3, Mc7.Build(Mc7.DB, 3, new byte[2]), OamBlockWriteFlags.None));
                Assert.True(done.Wait(5000));
                // At least one progress message with a nonzero percent must have arrived.
                Assert.NotEqual(0, progress);
                Assert.NotNull(station.Blocks.Get(Mc7.DB, 3));
            }
            finally
            {
                conn.Dispose();
                S7MessageLoopManager.Uninitialize();
            }
        }

        [Fact]
        public void DeleteByMessageReachesCallback()
        {
            string got = null;
            ManualResetEventSlim done = new ManualResetEventSlim();
            MessageLoopTests.InitializeFresh((id, confirm) => { got = id + " " + confirm; done.Set(); }, null);
            S7Conn conn = ConnectTests.OpenMpiStation(2, out S7DWStation station);
            try
            {
                // Written synchronously first, so the mode-2 delete has a block to remove.
                Assert.Equal(0, conn.Block.WriteBlock(null, OamBlockType.DB, 3, Mc7.Build(Mc7.DB, 3, new byte[2]), OamBlockWriteFlags.None));
                DynamicModeManager mode = new DynamicModeManager(2, 78, 5, 0);
                Assert.Equal(0, conn.Block.DeleteBlock(mode, OamBlockType.DB, 3, OamBlockLocation.Offline));
                Assert.True(done.Wait(5000));
                // The callback receives the request id and confirm id given to the mode, 78 and 5.
                Assert.Equal("78 5", got);
                S7FunctionType type = S7FunctionType.Open;
                ushort plcId = 0;
                byte[] buffer = null;
                // Starting values of Open and 1 let the check see GetAsyncResult overwrite the
                // type; after this delete there is no kept result, so it becomes Zero.
                uint count = 1;
                Assert.Equal(0, conn.GetAsyncResult(mode, ref type, ref plcId, ref buffer, ref count));
                Assert.Equal(S7FunctionType.Zero, type);
            }
            finally
            {
                conn.Dispose();
                S7MessageLoopManager.Uninitialize();
            }
        }

        [Fact]
        public void HeaderHelpers()
        {
            // The name "MOTOR" and language 3 passed here must reappear in the parsed header.
            byte[] fc5 = Mc7.Build(Mc7.FC, 5, new byte[10], "MOTOR", 3);
            OnlineBlockHeader header = new OnlineBlockHeader();
            Assert.Equal(0, S7Block.FillBlockHeader(new OamBlock { LoadableBinary = fc5 }, header));
            Assert.Equal(fc5.Length, header.TotalLength);
            // The code length is the size of the 10-byte body, not of the whole image.
            Assert.Equal(10, header.CodeLength);
            Assert.Equal("MOTOR", header.Name);
            Assert.Equal((OamBlockLanguage) 3, header.Language);

            // A buffer of only six bytes is refused with 20754.
            Assert.Equal(20754, S7Block.ValidateHeader(new byte[] { 0x70, 0x70, 1, 0, 1, Mc7.FC }));
            byte[] bad = (byte[]) fc5.Clone();
            // Changing byte 5, the byte where the short buffer above holds Mc7.FC, turns a valid
            // image into one refused with 20503.
            bad[5] = 0x09;
            Assert.Equal(20503, S7Block.ValidateHeader(bad));
            Assert.Equal(0, S7Block.CompareBlockHeader(new OamBlock { Type = OamBlockType.FC, Number = 5 }, fc5));
            // A wrong number gives 20502 and a wrong type gives 20503, the same pairing used by
            // the block services.
            Assert.Equal(20502, S7Block.CompareBlockHeader(new OamBlock { Type = OamBlockType.FC, Number = 6 }, fc5));
            Assert.Equal(20503, S7Block.CompareBlockHeader(new OamBlock { Type = OamBlockType.FB, Number = 5 }, fc5));
        }

        [Fact]
        public void DeleteAndLinkIn()
        {
            S7Conn conn = ConnectTests.OpenMpiStation(2, out S7DWStation station);
            S7Block block = conn.Block;
            Assert.Equal(0, block.WriteBlock(null, OamBlockType.DB, 1, Mc7.Build(Mc7.DB, 1, new byte[2]), OamBlockWriteFlags.None));
            Assert.Equal(0, block.WriteBlock(null, OamBlockType.OB, 1, Mc7.Build(Mc7.OB, 1, new byte[2]), OamBlockWriteFlags.None));

            Assert.Equal(0, block.PiServiceLinkIn(OamBlockType.OB, 1));
            // Linking in OB 1 changes its bitmap to 3.
            Assert.Equal(3, station.Blocks.Get(Mc7.OB, 1).Bitmap);

            Assert.Equal(0, block.DeleteBlock(null, OamBlockType.DB, 1, OamBlockLocation.Offline));
            IOamBlock[][] list = null;
            Assert.Equal(0, block.DirAllBlocks(new BlockDirectory(), S7BlockType.AllBlocks, ref list));
            // After DB 1 is deleted, the directory holds a single type array containing only OB 1.
            Assert.Equal(OamBlockType.OB, Assert.Single(Assert.Single(list)).Type);

            Assert.Equal(20502, block.DeleteBlock(null, OamBlockType.OB, 70000, OamBlockLocation.Online));
            // The Unknown location is refused with 20754.
            Assert.Equal(20754, block.DeleteBlock(null, OamBlockType.OB, 1, OamBlockLocation.Unknown));
            BlockCollection multi = new BlockCollection { new OamBlock { Type = OamBlockType.OB, Number = 1 }, new OamBlock { Type = OamBlockType.SFC, Number = 1 } };
            // A multi link-in whose collection includes an SFC returns 20503.
            Assert.Equal(20503, block.LinkInBlockMulti(null, multi));
            conn.Dispose();
        }
    }
}
