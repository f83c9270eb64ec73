// Stand-in for the controllers behind the driver wrapper: the per-station state of the clock,
// PMC messages, test contracts and node control (memory mode, show location, H-CPU states).
using System;
using System.Collections.Generic;

namespace Siemens.Automation.OnlineAccess.S7DosWrapper
{
    public partial class S7DWStation
    {
        public const byte MEMMODE_RAM = 0;
        public const byte MEMMODE_EPROM = 1;

        // Clock: DateTime.Now plus this offset; time-of-day state flags last set with the time.
        public TimeSpan ClockOffset { get; set; }
        public uint ClockState { get; set; }

        // PMC: alarm groups per registered user; message ids switched off; ids acknowledged.
        public Dictionary<string, HashSet<byte>> PmcUsers { get; } = new Dictionary<string, HashSet<byte>>();
        public HashSet<uint> DisabledMessages { get; } = new HashSet<uint>();
        public HashSet<uint> AckedMessages { get; } = new HashSet<uint>();

        // Test contracts by request number; those deleted by user id are kept for RecreateContract.
        public SortedDictionary<byte, S7DWTestContract> TestContracts { get; } = new SortedDictionary<byte, S7DWTestContract>();
        public Dictionary<byte, S7DWTestContract> DeletedTestContracts { get; } = new Dictionary<byte, S7DWTestContract>();

        // Node: memory mode (MEMMODE_*), ShowLocation count, state byte of each H-CPU by CPU id.
        public byte MemoryMode { get; set; }
        public int ShowLocationCount { get; set; }
        public Dictionary<short, byte> HCpuStates { get; } = new Dictionary<short, byte>();

        /// <summary>
        /// PMC state byte of a message id: bit 0 on, bit 1 acknowledged.
        /// </summary>
        internal byte MessageState(uint id)
        {
            return (byte) ((DisabledMessages.Contains(id) ? 0 : 1) | (AckedMessages.Contains(id) ? 2 : 0));
        }

        /// <summary>
        /// Hands a result over: in dynamic mode 2 it is kept under the request id and WM_USER is
        /// posted; otherwise it is copied into the result buffer (made when null).
        /// </summary>
        internal static int Reply(S7DWResults results, IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, byte[] data, ref byte[] resultBuffer)
        {
            if (dynMode == 2)
            {
                S7DWPlant.CompleteAsync(hWnd, requestId, confirmId, 0, data, (uint) data.Length);
                return 0;
            }
            if (resultBuffer == null)
            {
                resultBuffer = new byte[data.Length];
            }
            if (resultBuffer.Length < data.Length)
            {
                results.ResultBufferTooSmall = true;
                return 20501;
            }
            Array.Copy(data, resultBuffer, data.Length);
            return 0;
        }
    }

    /// <summary>
    /// A test contract as the station keeps it.
    /// </summary>
    public class S7DWTestContract
    {
        public byte Number { get; set; }
        public byte De2Class { get; set; }
        public byte FunctionId { get; set; }
        public byte[] Request { get; set; }
        public bool Running { get; set; }

        /// <summary>
        /// The contract's record: number, class, function id, running (0/1), request length
        /// u16, request.
        /// </summary>
        public byte[] Record()
        {
            byte[] record = new byte[6 + Request.Length];
            record[0] = Number;
            record[1] = De2Class;
            record[2] = FunctionId;
            record[3] = (byte) (Running ? 1 : 0);
            record[4] = (byte) (Request.Length >> 8);
            record[5] = (byte) Request.Length;
            Array.Copy(Request, 0, record, 6, Request.Length);
            return record;
        }
    }
}
