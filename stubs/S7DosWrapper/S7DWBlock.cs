// Stand-in for the driver wrapper assembly: S7DWBlock.
// Works on the blocks of a station of the simulated plant (S7DWPlant) or of a memory card
// (S7DWEprom.BlockStore) instead of real devices. Block types are the type codes of the MC7
// header (8 OB, 10 DB, 11 SDB, 12 FC, 13 SFC, 14 FB, 15 SFB).
using System;
using System.Collections.Generic;
using System.Text;

namespace Siemens.Automation.OnlineAccess.S7DosWrapper
{
    public class S7DWBlock
    {
        /// <summary>
        /// Footer of the stand-in: author, family, name (8 bytes each), version, checksum u16,
        /// PLC type u16, one spare byte.
        /// </summary>
        public const int FOOTER_LENGTH = 30;

        /// <summary>
        /// One entry of a directory buffer (DirAllBlocksEprom, GetAllBlocksForChecksum,
        /// GetBlockInfo): type, language, number u16, bitmap, 0, checksum u16 (big-endian).
        /// </summary>
        public const int ENTRY_LENGTH = 8;

        private const int NOT_FOUND = 276;
        private const int PROGRESS_DONE = 100;

        private readonly S7DWResults m_Results = new S7DWResults();
        private readonly S7DWTrace m_Trace = new S7DWTrace();
        private readonly S7DWConn m_Conn;
        private readonly S7DWEprom m_Eprom;
        private List<S7DWStoredBlock> m_Search = new List<S7DWStoredBlock>();
        private int m_SearchType;
        private int m_SearchPos;

        public S7DWBlock(S7DWConn conn)
        {
            m_Conn = conn;
        }

        public S7DWBlock(S7DWEprom eprom)
        {
            m_Eprom = eprom;
        }

        public S7DWResults Results { get { return m_Results; } }

        public bool EpromNotNull { get { return m_Eprom != null; } }

        #region helpers
        /// <summary>
        /// The blocks this object works on: the open station's or the open memory card's; null
        /// (with NoConnection set) when neither is open.
        /// </summary>
        private S7DWBlockStore Store()
        {
            S7DWBlockStore store = null;
            if (m_Eprom != null)
            {
                store = m_Eprom.BlockStore;
            }
            else if (m_Conn != null && m_Conn.Station != null)
            {
                store = m_Conn.Station.Blocks;
            }
            if (store == null)
            {
                m_Results.NoConnection = true;
            }
            return store;
        }

        private static bool IsBlockType(int type)
        {
            return type == 8 || (type >= 10 && type <= 15);
        }

        /// <summary>
        /// Checks type and number; 0 when both are valid, else the code (InvalidBlockNumber set).
        /// </summary>
        private int CheckBlock(uint blockType, int blockNumber)
        {
            if (!IsBlockType((int) blockType))
            {
                return 20503;
            }
            if (blockNumber < 0 || blockNumber > 0xFFFF)
            {
                m_Results.InvalidBlockNumber = true;
                return 20502;
            }
            return 0;
        }

        private static int U16(byte[] b, int offset)
        {
            return (b[offset] << 8) | b[offset + 1];
        }

        private static int U32(byte[] b, int offset)
        {
            return (b[offset] << 24) | (b[offset + 1] << 16) | (b[offset + 2] << 8) | b[offset + 3];
        }

        private static string Text(byte[] b, int offset)
        {
            return Encoding.ASCII.GetString(b, offset, 8).TrimEnd('\0', ' ');
        }

        private static int CheckSum(byte[] binary)
        {
            return binary.Length >= S7DWStoredBlock.HEADER_LENGTH + FOOTER_LENGTH ? U16(binary, binary.Length - FOOTER_LENGTH + 25) : 0;
        }

        /// <summary>
        /// Writes the directory entries of the given blocks into buffer.
        /// </summary>
        private static void PutEntries(List<S7DWStoredBlock> blocks, byte[] buffer)
        {
            for (int i = 0; i < blocks.Count; i++)
            {
                S7DWStoredBlock block = blocks[i];
                int o = i * ENTRY_LENGTH;
                int sum = CheckSum(block.Binary);
                buffer[o] = (byte) block.Type;
                buffer[o + 1] = (byte) block.Language;
                buffer[o + 2] = (byte) (block.Number >> 8);
                buffer[o + 3] = (byte) block.Number;
                buffer[o + 4] = (byte) block.Bitmap;
                buffer[o + 5] = 0;
                buffer[o + 6] = (byte) (sum >> 8);
                buffer[o + 7] = (byte) sum;
            }
        }

        /// <summary>
        /// Dynamic mode 2: reports the transfer done (100 %), then its end (lParam 0).
        /// </summary>
        private static void Progress(IntPtr hWnd, ushort dynMode, uint requestId)
        {
            if (dynMode == 2)
            {
                S7DWPlant.Post(hWnd, S7DWPlant.BLOCK_WM_PROGRESS, requestId, PROGRESS_DONE);
                S7DWPlant.Post(hWnd, S7DWPlant.BLOCK_WM_PROGRESS, requestId, 0);
            }
        }

        private static void ReadSearchEntry(S7DWStoredBlock block, ref int blkInfoLanguage, ref int blkInfoType, ref int blkInfoNr, ref int blkInfoBitmap)
        {
            blkInfoLanguage = block.Language;
            blkInfoType = block.Type;
            blkInfoNr = block.Number;
            blkInfoBitmap = block.Bitmap;
        }
        #endregion

        #region header helpers
        /// <summary>
        /// Decodes header and footer of a loadable binary; false when it is shorter than header
        /// and footer or does not start with 0x70 0x70.
        /// </summary>
        public static bool FillBlockHeader(byte[] loadableBinary, out long totalLength, out long codeLength, out long ssbLength, out long addinfoLength, out long localdataLength, out int pwd, out byte attribute, out bool khp, out ushort language, out byte[] updClass, out byte[] updTstamp, out string producer, out string family, out string name, out byte version, out int checkSum, out long plcType)
        {
            S7DWTrace.TraceMe("S7DWBlock::FillBlockHeader()");
            byte[] b = loadableBinary;
            bool ok = b != null && b.Length >= S7DWStoredBlock.HEADER_LENGTH + FOOTER_LENGTH && b[0] == 0x70 && b[1] == 0x70;
            int f = ok ? b.Length - FOOTER_LENGTH : 0;
            totalLength = ok ? (uint) U32(b, 8) : 0;
            pwd = ok ? U32(b, 12) : 0;
            ssbLength = ok ? U16(b, 28) : 0;
            addinfoLength = ok ? U16(b, 30) : 0;
            localdataLength = ok ? U16(b, 32) : 0;
            codeLength = ok ? U16(b, 34) : 0;
            attribute = ok ? b[3] : (byte) 0;
            khp = pwd != 0;
            language = ok ? b[4] : (ushort) 0;
            updClass = new byte[6];
            updTstamp = new byte[6];
            producer = ok ? Text(b, f) : null;
            family = ok ? Text(b, f + 8) : null;
            name = ok ? Text(b, f + 16) : null;
            version = ok ? b[f + 24] : (byte) 0;
            checkSum = ok ? U16(b, f + 25) : 0;
            plcType = ok ? U16(b, f + 27) : 0;
            if (ok)
            {
                Array.Copy(b, 16, updClass, 0, 6);
                Array.Copy(b, 22, updTstamp, 0, 6);
            }
            return ok;
        }

        /// <summary>
        /// Number and type from a block header (left as they are when the header is too short).
        /// </summary>
        public static void CompareBlockHeader(byte[] headerArray, ref int blockNr, ref int blockType)
        {
            S7DWTrace.TraceMe("S7DWBlock::CompareBlockHeader()");
            GetBlockAndType(headerArray, ref blockNr, ref blockType);
        }

        /// <summary>
        /// Header shorter than 36 bytes; type code (when present) not one of the seven.
        /// </summary>
        public static void ValidateHeader(byte[] headerBuffer, out bool headersizeInvalid, out bool blocktypeInvalid)
        {
            S7DWTrace.TraceMe("S7DWBlock::ValidateHeader()");
            headersizeInvalid = headerBuffer == null || headerBuffer.Length < S7DWStoredBlock.HEADER_LENGTH;
            blocktypeInvalid = headerBuffer != null && headerBuffer.Length > 5 && !IsBlockType(headerBuffer[5]);
        }

        /// <summary>
        /// Reads entry indexOfBlock of a directory buffer; the number is written whenever the
        /// entry is in the buffer, the rest only when its type is valid.
        /// </summary>
        public static bool GetBlockInfo(ref int blockType, ref int blockNumber, ref int blockLanguage, ref int blockBitmap, byte[] resultDirAllBlocks, uint indexOfBlock)
        {
            S7DWTrace.TraceMe("S7DWBlock::GetBlockInfo()");
            long o = (long) indexOfBlock * ENTRY_LENGTH;
            if (resultDirAllBlocks == null || o + ENTRY_LENGTH > resultDirAllBlocks.Length)
            {
                return false;
            }
            blockNumber = U16(resultDirAllBlocks, (int) o + 2);
            if (!IsBlockType(resultDirAllBlocks[o]))
            {
                return false;
            }
            blockType = resultDirAllBlocks[o];
            blockLanguage = resultDirAllBlocks[o + 1];
            blockBitmap = resultDirAllBlocks[o + 4];
            return true;
        }

        public static void GetBlockAndType(byte[] loadableBinary, ref int blockNr, ref int blockType)
        {
            S7DWTrace.TraceMe("S7DWBlock::GetBlockAndType()");
            if (loadableBinary != null && loadableBinary.Length >= 8)
            {
                blockType = loadableBinary[5];
                blockNr = U16(loadableBinary, 6);
            }
        }
        #endregion

        #region directory
        /// <summary>
        /// Starts a directory: the block types present (ascending) and the count of each.
        /// </summary>
        public int DirAllBlocks_dir1(out int numberOfEntries, out int[] blkCounter, out int[] blockTypList)
        {
            m_Trace.Trace("S7DWBlock::DirAllBlocks_dir1()");
            m_Results.Clear();
            numberOfEntries = 0;
            blkCounter = new int[0];
            blockTypList = new int[0];
            S7DWBlockStore store = Store();
            if (store == null)
            {
                return 20480;
            }
            m_Search = store.All;
            List<int> types = new List<int>();
            List<int> counts = new List<int>();
            foreach (S7DWStoredBlock block in m_Search)
            {
                if (types.Count == 0 || types[types.Count - 1] != block.Type)
                {
                    types.Add(block.Type);
                    counts.Add(0);
                }
                counts[counts.Count - 1]++;
            }
            numberOfEntries = types.Count;
            blkCounter = counts.ToArray();
            blockTypList = types.ToArray();
            return 0;
        }

        /// <summary>
        /// First block of a type; a new search (continueSearch false) takes the station's blocks
        /// anew, else the blocks seen by dir1 are walked. 276 when the type has no block.
        /// </summary>
        public int DirAllBlocks_dir2(bool continueSearch, int blockType, int blkCounter, ref int blkInfoLanguage, ref int blkInfoType, ref int blkInfoNr, ref int blkInfoBitmap, ref uint numberOfBlocks)
        {
            m_Trace.Trace("S7DWBlock::DirAllBlocks_dir2()");
            m_Results.Clear();
            if (!continueSearch)
            {
                S7DWBlockStore store = Store();
                if (store == null)
                {
                    return 20480;
                }
                m_Search = store.All;
            }
            m_SearchType = blockType;
            m_SearchPos = m_Search.FindIndex(b => b.Type == blockType);
            numberOfBlocks = (uint) m_Search.FindAll(b => b.Type == blockType).Count;
            if (m_SearchPos < 0)
            {
                return NOT_FOUND;
            }
            ReadSearchEntry(m_Search[m_SearchPos], ref blkInfoLanguage, ref blkInfoType, ref blkInfoNr, ref blkInfoBitmap);
            return 0;
        }

        /// <summary>
        /// Next block of the type of the last dir2; 276 at its end.
        /// </summary>
        public int DirAllBlocks_findnext(ref int blkInfoLanguage, ref int blkInfoType, ref int blkInfoNr, ref int blkInfoBitmap, ref uint numberOfBlocks)
        {
            m_Trace.Trace("S7DWBlock::DirAllBlocks_findnext()");
            m_Results.Clear();
            if (m_SearchPos < 0 || m_SearchPos + 1 >= m_Search.Count || m_Search[m_SearchPos + 1].Type != m_SearchType)
            {
                m_SearchPos = -1;
                return NOT_FOUND;
            }
            m_SearchPos++;
            ReadSearchEntry(m_Search[m_SearchPos], ref blkInfoLanguage, ref blkInfoType, ref blkInfoNr, ref blkInfoBitmap);
            return 0;
        }

        /// <summary>
        /// All blocks as directory entries (ENTRY_LENGTH each) into the caller's buffer.
        /// </summary>
        public int DirAllBlocksEprom(ref byte[] blockBuffer, ref uint readBytes, ref uint numberOfBlocks)
        {
            m_Trace.Trace("S7DWBlock::DirAllBlocksEprom()");
            m_Results.Clear();
            S7DWBlockStore store = Store();
            if (store == null)
            {
                return 20480;
            }
            List<S7DWStoredBlock> blocks = store.All;
            int needed = blocks.Count * ENTRY_LENGTH;
            if (blockBuffer == null || blockBuffer.Length < needed)
            {
                m_Results.ResultBufferTooSmall = true;
                return 20501;
            }
            PutEntries(blocks, blockBuffer);
            readBytes = (uint) needed;
            numberOfBlocks = (uint) blocks.Count;
            return 0;
        }

        /// <summary>
        /// Type, number and checksum of every block as directory entries; a short buffer is
        /// replaced by one that fits. txSize is the transfer size of one telegram.
        /// </summary>
        public int GetAllBlocksForChecksum(ref byte[] blockBuffer, ref uint readBytes, int txSize)
        {
            m_Trace.Trace("S7DWBlock::GetAllBlocksForChecksum()", txSize);
            m_Results.Clear();
            S7DWBlockStore store = Store();
            if (store == null)
            {
                return 20480;
            }
            List<S7DWStoredBlock> blocks = store.All;
            int needed = blocks.Count * ENTRY_LENGTH;
            if (blockBuffer == null || blockBuffer.Length < needed)
            {
                blockBuffer = new byte[needed];
            }
            PutEntries(blocks, blockBuffer);
            readBytes = (uint) needed;
            return 0;
        }
        #endregion

        #region transfer
        /// <summary>
        /// Copies the block's binary into blockBuffer: the online (linked) copy or the loaded
        /// one; 276 when that copy does not exist.
        /// </summary>
        public int ReadOamBlock(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, int blockNumber, uint blockType, byte[] blockName, bool isOnline, ref byte[] blockBuffer, uint flags)
        {
            m_Trace.Trace("S7DWBlock::ReadOamBlock()");
            m_Results.Clear();
            int ret = CheckBlock(blockType, blockNumber);
            S7DWBlockStore store = ret == 0 ? Store() : null;
            if (ret != 0 || store == null)
            {
                return ret != 0 ? ret : 20480;
            }
            S7DWStoredBlock block = store.Get((int) blockType, blockNumber);
            int copy = isOnline ? S7DWStoredBlock.BITMAP_ONLINE : S7DWStoredBlock.BITMAP_LOADED;
            if (block == null || (block.Bitmap & copy) == 0)
            {
                return NOT_FOUND;
            }
            blockBuffer = (byte[]) block.Binary.Clone();
            Progress(hWnd, dynMode, requestId);
            return 0;
        }

        public int WriteOamBlock(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, int blockNumber, uint blockType, ref byte[] blockBuffer, uint flags)
        {
            m_Trace.Trace("S7DWBlock::WriteOamBlock()");
            return WriteBlock(hWnd, dynMode, requestId, confirmId, blockType, blockNumber, ref blockBuffer, flags);
        }

        /// <summary>
        /// Keeps the binary as block (type, number), loaded and not yet linked in.
        /// </summary>
        public int WriteBlock(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, uint blockType, int blockNumber, ref byte[] blockBuffer, uint flags)
        {
            m_Trace.Trace("S7DWBlock::WriteBlock()");
            m_Results.Clear();
            int ret = CheckBlock(blockType, blockNumber);
            if (ret != 0)
            {
                return ret;
            }
            if (blockBuffer == null || blockBuffer.Length < S7DWStoredBlock.HEADER_LENGTH)
            {
                m_Results.InvalidParameters = true;
                return 20754;
            }
            S7DWBlockStore store = Store();
            if (store == null)
            {
                return 20480;
            }
            store.Put(new S7DWStoredBlock { Type = (int) blockType, Number = blockNumber, Binary = (byte[]) blockBuffer.Clone(), Bitmap = S7DWStoredBlock.BITMAP_LOADED });
            Progress(hWnd, dynMode, requestId);
            return 0;
        }
        #endregion

        #region delete, link-in, compress
        /// <summary>
        /// Collects the listed blocks that hold the given bitmap bit (any copy for 0); stops at
        /// the first bad entry, so a multi call changes nothing unless all are there.
        /// </summary>
        private int Listed(int count, int[] blockNrList, uint[] blockTypeList, int bit, out S7DWBlockStore store, out List<S7DWStoredBlock> blocks)
        {
            m_Results.Clear();
            blocks = new List<S7DWStoredBlock>();
            store = null;
            if (blockNrList == null || blockTypeList == null || count < 0 || count > blockNrList.Length || count > blockTypeList.Length)
            {
                m_Results.InvalidParameters = true;
                return 20754;
            }
            store = Store();
            if (store == null)
            {
                return 20480;
            }
            for (int i = 0; i < count; i++)
            {
                int ret = CheckBlock(blockTypeList[i], blockNrList[i]);
                if (ret != 0)
                {
                    return ret;
                }
                S7DWStoredBlock block = store.Get((int) blockTypeList[i], blockNrList[i]);
                if (block == null || (bit != 0 && (block.Bitmap & bit) == 0))
                {
                    return NOT_FOUND;
                }
                blocks.Add(block);
            }
            return 0;
        }

        /// <summary>
        /// Sets the online bit of each listed block (all must exist, else nothing changes); in
        /// dynamic mode 2 completes by message.
        /// </summary>
        private int LinkIn(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, int count, int[] blockNrList, uint[] blockTypeList)
        {
            S7DWBlockStore store;
            List<S7DWStoredBlock> blocks;
            int ret = Listed(count, blockNrList, blockTypeList, 0, out store, out blocks);
            if (ret != 0)
            {
                return ret;
            }
            lock (S7DWPlant.Sync)
            {
                blocks.ForEach(b => b.Bitmap |= S7DWStoredBlock.BITMAP_ONLINE);
            }
            S7DWDataset.CompleteIfAsync(hWnd, dynMode, requestId, confirmId, null);
            return 0;
        }

        /// <summary>
        /// Clears the online (area false) or loaded (area true) bit of each listed block and
        /// removes a block left with neither; all must have that copy, else nothing changes. In
        /// dynamic mode 2 completes by message.
        /// </summary>
        private int Delete(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, int count, int[] blockNrList, uint[] blockTypeList, bool area)
        {
            int bit = area ? S7DWStoredBlock.BITMAP_LOADED : S7DWStoredBlock.BITMAP_ONLINE;
            S7DWBlockStore store;
            List<S7DWStoredBlock> blocks;
            int ret = Listed(count, blockNrList, blockTypeList, bit, out store, out blocks);
            if (ret != 0)
            {
                return ret;
            }
            lock (S7DWPlant.Sync)
            {
                foreach (S7DWStoredBlock block in blocks)
                {
                    block.Bitmap &= ~bit;
                    if (block.Bitmap == 0)
                    {
                        store.Remove(block.Type, block.Number);
                    }
                }
            }
            S7DWDataset.CompleteIfAsync(hWnd, dynMode, requestId, confirmId, null);
            return 0;
        }

        public int LinkInOamBlock(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, int blockNumber, uint blockType)
        {
            m_Trace.Trace("S7DWBlock::LinkInOamBlock()");
            return LinkIn(hWnd, dynMode, requestId, confirmId, 1, new[] { blockNumber }, new[] { blockType });
        }

        public int DeleteOamBlock(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, int blockNumber, uint blockType, bool area)
        {
            m_Trace.Trace("S7DWBlock::DeleteOamBlock()");
            return Delete(hWnd, dynMode, requestId, confirmId, 1, new[] { blockNumber }, new[] { blockType }, area);
        }

        public int DeleteBlock(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, uint blockType, int blockNumber, bool area)
        {
            m_Trace.Trace("S7DWBlock::DeleteBlock()");
            return Delete(hWnd, dynMode, requestId, confirmId, 1, new[] { blockNumber }, new[] { blockType }, area);
        }

        /// <summary>
        /// Compresses the memory: counted on the block store.
        /// </summary>
        public int CompressOamBlock(IntPtr hWnd)
        {
            m_Trace.Trace("S7DWBlock::CompressOamBlock()");
            m_Results.Clear();
            S7DWBlockStore store = Store();
            if (store == null)
            {
                return 20480;
            }
            lock (S7DWPlant.Sync)
            {
                store.CompressCount++;
            }
            return 0;
        }

        public int LinkInBlockMulti(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, int count, int[] blockNrList, uint[] blockTypeList)
        {
            m_Trace.Trace("S7DWBlock::LinkInBlockMulti()");
            return LinkIn(hWnd, dynMode, requestId, confirmId, count, blockNrList, blockTypeList);
        }

        public int DeleteBlockMulti(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, int count, int[] blockNrList, uint[] blockTypeList, bool area)
        {
            m_Trace.Trace("S7DWBlock::DeleteBlockMulti()");
            return Delete(hWnd, dynMode, requestId, confirmId, count, blockNrList, blockTypeList, area);
        }

        public int PiServiceLinkIn(int count, int[] blockNrList, uint[] blockTypeList)
        {
            m_Trace.Trace("S7DWBlock::PiServiceLinkIn()");
            return LinkIn(IntPtr.Zero, 0, 0, 0, count, blockNrList, blockTypeList);
        }

        public int PiServiceLinkIn(uint blockType, int blockNumber)
        {
            m_Trace.Trace("S7DWBlock::PiServiceLinkIn()");
            return LinkIn(IntPtr.Zero, 0, 0, 0, 1, new[] { blockNumber }, new[] { blockType });
        }

        /// <summary>
        /// Link-in through the program invocation named piName (5 to 9 characters).
        /// </summary>
        public int PiServiceLinkIn(uint blockType, int blockNumber, string piName)
        {
            m_Trace.Trace("S7DWBlock::PiServiceLinkIn(" + piName + ")");
            if (piName == null || piName.Length < 5 || piName.Length > 9)
            {
                m_Results.Clear();
                m_Results.InvalidParameters = true;
                return 20754;
            }
            return LinkIn(IntPtr.Zero, 0, 0, 0, 1, new[] { blockNumber }, new[] { blockType });
        }
        #endregion
    }
}
