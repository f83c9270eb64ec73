// Stand-in for the devices behind the driver wrapper: the blocks kept by a station or a memory
// card. A block is its loadable binary in the public MC7 layout: a 36-byte big-endian header
// (0x70 0x70, version, attribute, language, block type code, number u16, total length u32,
// password u32, two 6-byte timestamps, interface length u16, segment length u16, local data
// length u16, code length u16), the code, and a footer whose layout is the stand-in's own.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Siemens.Automation.OnlineAccess.S7DosWrapper
{
    public class S7DWStoredBlock
    {
        public const int HEADER_LENGTH = 36;
        public const int BITMAP_ONLINE = 1;
        public const int BITMAP_LOADED = 2;

        public int Type { get; set; }
        public int Number { get; set; }
        public byte[] Binary { get; set; }

        /// <summary>
        /// 1 = online (linked in), 2 = loaded, not yet linked.
        /// </summary>
        public int Bitmap { get; set; }

        public int Language
        {
            get { return Binary.Length > 4 ? Binary[4] : 0; }
        }

        public int CodeLength
        {
            get { return Binary.Length >= HEADER_LENGTH ? (Binary[34] << 8) | Binary[35] : 0; }
        }

        /// <summary>
        /// Start of the code section in Binary; for a DB the code section is its data.
        /// </summary>
        public int CodeOffset
        {
            get { return HEADER_LENGTH; }
        }
    }

    public class S7DWBlockStore
    {
        private readonly SortedDictionary<long, S7DWStoredBlock> m_Blocks = new SortedDictionary<long, S7DWStoredBlock>();

        /// <summary>
        /// Number of compress runs done on this store.
        /// </summary>
        public int CompressCount { get; set; }

        private static long Key(int type, int number)
        {
            return ((long) type << 32) | (uint) number;
        }

        public S7DWStoredBlock Get(int type, int number)
        {
            lock (S7DWPlant.Sync)
            {
                S7DWStoredBlock block;
                return m_Blocks.TryGetValue(Key(type, number), out block) ? block : null;
            }
        }

        public void Put(S7DWStoredBlock block)
        {
            lock (S7DWPlant.Sync)
            {
                m_Blocks[Key(block.Type, block.Number)] = block;
            }
        }

        public bool Remove(int type, int number)
        {
            lock (S7DWPlant.Sync)
            {
                return m_Blocks.Remove(Key(type, number));
            }
        }

        public void Clear()
        {
            lock (S7DWPlant.Sync)
            {
                m_Blocks.Clear();
            }
        }

        /// <summary>
        /// All blocks, ordered by type and number.
        /// </summary>
        public List<S7DWStoredBlock> All
        {
            get
            {
                lock (S7DWPlant.Sync)
                {
                    return m_Blocks.Values.ToList();
                }
            }
        }
    }

    public partial class S7DWStation
    {
        public S7DWBlockStore Blocks { get; } = new S7DWBlockStore();
    }
}
