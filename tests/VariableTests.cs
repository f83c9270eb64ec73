/*
 * Tests variable access on a station opened through ConnectTests.OpenMpiStation, using request
 * items built byte by byte for the M area (0x83) and data blocks (0x84). Writes and reads check
 * the per-item result bytes, including the short error entries for items that fail. Cyclic reads
 * are checked two ways: the create/start/stop/delete contract, and a dynamic-mode stream whose
 * readings are announced through the message loop callback and fetched with GetAsyncResult. A
 * timer job test polls MB0 and checks its poll and change handlers, then checks that a nested
 * async start is skipped while the job is running.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using Siemens.Automation.OnlineAccess.OnlineInterface;
using Siemens.Automation.OnlineAccess.S7DosWrapper;
using Siemens.Automation.OnlineAccess.S7SDDnet;
using Xunit;

namespace S7SDDnet.Tests
{
    public class VariableTests
    {
        /// <summary>
        /// Opens station address 2 and writes DB1 with 16 zero bytes, so the DB1 items in the tests
        /// have a block to hit.
        /// </summary>
        private static S7Conn OpenStation()
        {
            S7Conn conn = ConnectTests.OpenMpiStation(2, out _);
            Assert.Equal(0, conn.Block.WriteBlock(null, OamBlockType.DB, 1, Mc7.Build(Mc7.DB, 1, new byte[16]), OamBlockWriteFlags.None));
            return conn;
        }

        /// <summary>
        /// A 12-byte request item of byte count bytes at byte offset of area (db for area 0x84).
        /// </summary>
        private static byte[] Item(byte area, int db, int offset, int count)
        {
            // The address is a bit address in three big-endian bytes, so offset 10 gives 80 (00 00
            // 50) and offset 255 gives 2040 (00 07 F8). The count sits in one byte and the DB
            // number in two big-endian bytes.
            int bit = offset * 8;
            return new byte[] { 0x12, 0x0A, 0x10, 0x02, 0, (byte) count, (byte) (db >> 8), (byte) db, area, (byte) (bit >> 16), (byte) (bit >> 8), (byte) bit };
        }

        private static byte[] Concat(params byte[][] parts)
        {
            // Appends the parts in order by growing the array once per part. With no parts it
            // returns an empty array.
            byte[] all = new byte[0];
            foreach (byte[] p in parts)
            {
                int n = all.Length;
                Array.Resize(ref all, n + p.Length);
                p.CopyTo(all, n);
            }
            return all;
        }

        private static int WriteM0(S7Conn conn, byte value)
        {
            byte[] result = null;
            // One item for MB0, followed by its data block: a zero byte, transport byte 4, a bit
            // length of 8 in two bytes, the value, and a zero pad byte.
            return conn.Variables.WriteVariable(null, false, Concat(Item(0x83, 0, 0, 1), new byte[] { 0, 4, 0, 8, value, 0 }), ref result, 1);
        }

        [Fact]
        public void WriteAndReadMAndDb()
        {
            S7Conn conn = OpenStation();
            // All items come first, then one data block per item in the same order. Here that is
            // 32 bits (4 bytes) for M and 24 bits (3 bytes) for DB1, with the 3-byte block padded
            // to an even length.
            byte[] write = Concat(Item(0x83, 0, 10, 4), Item(0x84, 1, 2, 3),
                new byte[] { 0, 4, 0, 32, 1, 2, 3, 4 }, new byte[] { 0, 4, 0, 24, 7, 8, 9, 0 });
            byte[] result = null;
            Assert.Equal(0, conn.Variables.WriteVariable(null, false, write, ref result, 2));
            // One 0xFF per written item reports success.
            Assert.Equal(new byte[] { 0xFF, 0xFF }, result);

            // the two written items, a missing DB and an address past the end of M
            byte[] read = Concat(Item(0x83, 0, 10, 4), Item(0x84, 1, 2, 3), Item(0x84, 2, 0, 1), Item(0x83, 0, 255, 2));
            Assert.Equal(0, conn.Variables.ReadVariable(null, false, read, ref result, 4));
            // Each good item returns 0xFF, 4, its bit length and data, padded to even length. Each
            // failed item returns a single code followed by three zero bytes: 0x0A for the missing
            // DB2 and 0x05 for the item past the end of M.
            Assert.Equal(new byte[] { 0xFF, 4, 0, 32, 1, 2, 3, 4, 0xFF, 4, 0, 24, 7, 8, 9, 0, 0x0A, 0, 0, 0, 0x05, 0, 0, 0 }, result);
            conn.Dispose();
        }

        [Fact]
        public void CyclicReadContract()
        {
            S7Conn conn = OpenStation();
            Assert.Equal(0, WriteM0(conn, 0x5A));
            DynamicModeManager dyn = new DynamicModeManager();
            int id = 0;
            byte[] result = null;
            // The create returns the first reading straight away in result and assigns a nonzero
            // id. That id is needed for start, stop and delete.
            Assert.Equal(0, conn.Variables.CyclicReadCreate(dyn, ref id, new CyclicInfo(1, 1, 10), Item(0x83, 0, 0, 1), ref result, 0));
            Assert.NotEqual(0, id);
            Assert.Equal(new byte[] { 0xFF, 4, 0, 8, 0x5A, 0 }, result);
            Assert.Equal(0, conn.Variables.CyclicReadStart(dyn, (ushort) id));
            Assert.Equal(0, conn.Variables.CyclicReadStop(dyn, (ushort) id));
            Assert.Equal(0, conn.Variables.CyclicReadDelete(dyn, (ushort) id));
            // Once deleted, the id can no longer be started, and an id that was never created
            // cannot be deleted.
            Assert.NotEqual(0, conn.Variables.CyclicReadStart(dyn, (ushort) id));
            Assert.NotEqual(0, conn.Variables.CyclicReadDelete(dyn, (ushort) (id + 7)));
            conn.Dispose();
        }

        [Fact]
        public void CyclicReadDeliversEachCycle()
        {
            BlockingCollection<int> confirms = new BlockingCollection<int>();
            // The callback folds its two arguments into one number, so a posting for request 30
            // and confirm 31 arrives as 3031.
            MessageLoopTests.InitializeFresh((r, c) => confirms.Add(r * 100 + c), null);
            S7Conn conn = OpenStation();
            try
            {
                Assert.Equal(0, WriteM0(conn, 1));
                // Dynamic mode 2 makes readings asynchronous: each one is announced through the
                // callback and then collected with GetAsyncResult.
                DynamicModeManager dyn = new DynamicModeManager { DynamicMode = 2, RequestId = 30, ConfirmId = 31 };
                int id = 0, got = 0;
                byte[] result = null;
                Assert.Equal(0, conn.Variables.CyclicReadCreate(dyn, ref id, new CyclicInfo(1, 0, 1), Item(0x83, 0, 0, 1), ref result, 1));
                Assert.Equal(0, WriteM0(conn, 2));
                S7FunctionType type = S7FunctionType.Zero;
                ushort plcId = 0;
                uint count = 0;
                // the create's own reading, perhaps a cycle before the write, then the new value
                for (int i = 0; i < 3 && result[4] != 2; i++)
                {
                    Assert.True(confirms.TryTake(out got, 1000));
                    Assert.Equal(3031, got);
                    Assert.Equal(0, conn.GetAsyncResult(dyn, ref type, ref plcId, ref result, ref count));
                }
                Assert.Equal(new byte[] { 0xFF, 4, 0, 8, 2, 0 }, result);

                // once the delete is confirmed (readings posted before it come first), none follow
                Assert.Equal(0, conn.Variables.CyclicReadDelete(new DynamicModeManager { DynamicMode = 2, RequestId = 32, ConfirmId = 33 }, (ushort) id));
                // Readings already posted under 3031 may arrive before the delete's 3233, so up to
                // five confirmations are drained. The following 300 ms wait must then stay empty.
                for (int i = 0; i < 5 && got != 3233; i++)
                {
                    Assert.True(confirms.TryTake(out got, 1000));
                }
                Assert.Equal(3233, got);
                Assert.False(confirms.TryTake(out got, 300));
            }
            finally
            {
                // Uninitializing the message loop lets the next InitializeFresh start without this
                // test's callback.
                conn.Dispose();
                S7MessageLoopManager.Uninitialize();
            }
        }

        private static void WaitFor(Func<bool> condition)
        {
            // Checks the condition every 20 ms for up to 10 s. The final Assert evaluates it
            // again, so a timeout fails the test.
            DateTime end = DateTime.UtcNow.AddSeconds(10);
            while (!condition() && DateTime.UtcNow < end)
            {
                Thread.Sleep(20);
            }
            Assert.True(condition());
        }

        [Fact]
        public void TimerJobPollsItems()
        {
            S7Conn conn = OpenStation();
            Assert.Equal(0, WriteM0(conn, 1));
            OamJob job = new OamJob { State = (OamJobState) 13 };
            OamJobItem item = new OamJobItem();
            // Each poll performs a fresh read of MB0.
            item.Reader = (out byte[] r) => { r = null; return conn.Variables.ReadVariable(null, false, Item(0x83, 0, 0, 1), ref r, 1); };
            job.Items.Add(item);
            int polls = 0, changes = 0, lastValue = -1;
            item.ClientInfo.OnlinePoll.Handler = (msg, error, r, sender) => { lastValue = r[4]; Interlocked.Increment(ref polls); };
            item.ClientInfo.OnlineChange.Handler = (msg, error, r, sender) => Interlocked.Increment(ref changes);

            // A 50 ms period is refused with InvalidParameterData, while 100 ms is accepted below.
            Assert.Equal((int) OamInternalErrorCode.InvalidParameterData, new S7TimerJob(conn, new S7Job(conn, job), 50).CreateTimer());
            S7TimerJob timer = new S7TimerJob(conn, new S7Job(conn, job), 100);
            Assert.Equal(0, timer.CreateTimer());
            WaitFor(() => polls >= 3);
            Assert.Equal(1, lastValue);
            // After at least three polls of the unchanged value, exactly one change is expected,
            // for the first reading. The write of 2 then must raise the second.
            Assert.Equal(1, changes);
            Assert.Equal(0, WriteM0(conn, 2));
            WaitFor(() => changes == 2 && lastValue == 2);
            timer.Dispose();

            // an async start while the job is busy does not run the job again
            OamJob busyJob = new OamJob { State = (OamJobState) 13 };
            OamJobItem busyItem = new OamJobItem();
            S7TimerJob busyTimer = new S7TimerJob(conn, new S7Job(conn, busyJob), 100);
            int reads = 0;
            // The first read calls OnAsyncJobStart again while the job is still running. reads
            // staying at 1 shows that the nested start did not run the job again.
            busyItem.Reader = (out byte[] r) =>
            {
                r = null;
                if (Interlocked.Increment(ref reads) == 1)
                {
                    busyTimer.OnAsyncJobStart(null);
                }
                return 0;
            };
            busyJob.Items.Add(busyItem);
            // The assertion right after this call expects the read to have finished before the
            // call returns.
            busyTimer.OnAsyncJobStart(null);
            Assert.Equal(1, reads);
            conn.Dispose();
        }
    }
}
