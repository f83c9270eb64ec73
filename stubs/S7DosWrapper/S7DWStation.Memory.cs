// Stand-in for the devices behind the driver wrapper: a station's memory areas (inputs I,
// outputs Q, flags M; a DB's data is the code section of its block) and its cyclic read
// contracts.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Siemens.Automation.OnlineAccess.S7DosWrapper
{
    /// <summary>
    /// A cyclic read contract: the request items it reads, its timer and where its readings go.
    /// </summary>
    public class S7DWCyclicRead
    {
        public byte[] Items { get; set; }
        public byte NumberOfItems { get; set; }
        public bool Running { get; set; }
        public Timer Timer { get; set; }
        public IntPtr Window { get; set; }
        public uint RequestId { get; set; }
        public ushort ConfirmId { get; set; }
    }

    /// <summary>
    /// Area codes and item return codes of the variable item layout.
    /// </summary>
    public static class S7DWMemory
    {
        public const int AREA_I = 0x81;
        public const int AREA_Q = 0x82;
        public const int AREA_M = 0x83;
        public const int AREA_DB = 0x84;
        public const byte ITEM_OK = 0xFF;
        public const byte ITEM_OUT_OF_RANGE = 0x05;
        public const byte ITEM_MISSING = 0x0A;
        public const int AREA_SIZE = 256;
    }

    public partial class S7DWStation
    {
        public byte[] InputArea { get; } = new byte[S7DWMemory.AREA_SIZE];
        public byte[] OutputArea { get; } = new byte[S7DWMemory.AREA_SIZE];
        public byte[] FlagArea { get; } = new byte[S7DWMemory.AREA_SIZE];

        /// <summary>
        /// Cyclic read contracts by id.
        /// </summary>
        public Dictionary<int, S7DWCyclicRead> CyclicReads { get; } = new Dictionary<int, S7DWCyclicRead>();
        private int m_NextContractId = 1;

        /// <summary>
        /// Adds a cyclic read contract and returns its new id.
        /// </summary>
        public int AddCyclicRead(S7DWCyclicRead contract)
        {
            lock (S7DWPlant.Sync)
            {
                int id = m_NextContractId++;
                CyclicReads[id] = contract;
                return id;
            }
        }

        /// <summary>
        /// Finds the bytes of an area: buffer, start of the area in it and its length.
        /// Returns S7DWMemory.ITEM_OK or the item return code.
        /// </summary>
        private byte MemoryArea(int area, int dbNumber, out byte[] buffer, out int start, out int length)
        {
            buffer = null;
            start = 0;
            length = 0;
            switch (area)
            {
                case S7DWMemory.AREA_I: buffer = InputArea; break;
                case S7DWMemory.AREA_Q: buffer = OutputArea; break;
                case S7DWMemory.AREA_M: buffer = FlagArea; break;
                case S7DWMemory.AREA_DB:
                    S7DWStoredBlock db = Blocks.Get(10, dbNumber);
                    if (db == null)
                    {
                        return S7DWMemory.ITEM_MISSING;
                    }
                    buffer = db.Binary;
                    start = db.CodeOffset;
                    length = Math.Min(db.CodeLength, buffer.Length - start);
                    return S7DWMemory.ITEM_OK;
                default:
                    return S7DWMemory.ITEM_MISSING;
            }
            length = buffer.Length;
            return S7DWMemory.ITEM_OK;
        }

        /// <summary>
        /// Reads count bytes at the byte offset of an area (or one bit as 0/1 when bit is
        /// 0..7). Returns the item return code.
        /// </summary>
        public byte ReadMemory(int area, int dbNumber, int offset, int count, int bit, out byte[] data)
        {
            data = null;
            lock (S7DWPlant.Sync)
            {
                byte[] buffer;
                int start, length;
                byte code = MemoryArea(area, dbNumber, out buffer, out start, out length);
                if (code != S7DWMemory.ITEM_OK)
                {
                    return code;
                }
                if (offset + count > length)
                {
                    return S7DWMemory.ITEM_OUT_OF_RANGE;
                }
                data = new byte[count];
                Array.Copy(buffer, start + offset, data, 0, count);
                if (bit >= 0)
                {
                    data[0] = (byte) ((data[0] >> bit) & 1);
                }
                return S7DWMemory.ITEM_OK;
            }
        }

        /// <summary>
        /// Writes data at the byte offset of an area (or sets one bit from data[0] when bit is
        /// 0..7). Returns the item return code.
        /// </summary>
        public byte WriteMemory(int area, int dbNumber, int offset, int bit, byte[] data)
        {
            lock (S7DWPlant.Sync)
            {
                byte[] buffer;
                int start, length;
                byte code = MemoryArea(area, dbNumber, out buffer, out start, out length);
                if (code != S7DWMemory.ITEM_OK)
                {
                    return code;
                }
                if (offset + data.Length > length)
                {
                    return S7DWMemory.ITEM_OUT_OF_RANGE;
                }
                if (bit >= 0)
                {
                    int mask = 1 << bit;
                    buffer[start + offset] = (byte) ((buffer[start + offset] & ~mask) | ((data[0] & 1) << bit));
                }
                else
                {
                    Array.Copy(data, 0, buffer, start + offset, data.Length);
                }
                return S7DWMemory.ITEM_OK;
            }
        }
    }
}
