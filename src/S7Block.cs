/*
 * Wraps a block-access wrapper (S7DWBlock) so callers can list, read, write, link in and delete
 * program blocks. Callers pass IOamBlock objects and collections, which are turned into the plain
 * integers the wrapper takes. Each instance builds its wrapper from either a connection or an
 * eprom and keeps it for its lifetime. The static helpers instead parse header and directory byte
 * arrays without an instance. Outcomes are integer codes: input problems are caught before the
 * wrapper is called, and flags read from the wrapper's Results after a call can replace the
 * wrapper's own return value.
 */
using Siemens.Automation.OnlineAccess.S7DosWrapper;
using System;
using Siemens.Automation.OnlineAccess.OnlineInterface;

namespace Siemens.Automation.OnlineAccess.S7SDDnet
{
    public class S7Block
    {
        #region private memberdefinitions
        /// <summary>
        /// Tracer for the lines most instance methods write, and for the line
        /// CreateOamBlockFromBlkInfo writes on an unknown type.
        /// </summary>
        private readonly S7Trace m_Trace;
        /// <summary>
        /// Wrapper bound to either the connection or the eprom at construction. All instance calls
        /// go through it, and its Results flags are read right after the call they belong to.
        /// </summary>
        private readonly S7DWBlock m_S7DwBlock;
        #endregion

        #region ctor
        public S7Block(S7Conn connection)
        {
            // The null check comes first, so no tracer or wrapper is built for a missing
            // connection.
            if (connection == null)
            {
                throw new ArgumentNullException("connection", "Could not be null");
            }
            // The wrapper takes the connection's DWConn, not the S7Conn itself.
            S7DWConn dwConn = connection.DWConn;
            m_Trace = new S7Trace();
            m_S7DwBlock = new S7DWBlock(dwConn);
            m_Trace.Trace("S7Block::S7Block(Connection)");
        }
        #endregion

        #region ctor
        /// <summary>
        /// Same as the connection constructor, but binds the wrapper to the eprom's DwEprom.
        /// DeleteBlockMulti reads the wrapper's EpromNotNull flag and then allows only one block
        /// per call.
        /// </summary>
        public S7Block(S7Eprom eprom)
        {
            if (eprom == null)
            {
                throw new ArgumentNullException("eprom", "Could not be null");
            }
            S7DWEprom dwEprom = eprom.DwEprom;
            m_Trace = new S7Trace();
            m_S7DwBlock = new S7DWBlock(dwEprom);
            m_Trace.Trace("S7Block::S7Block(Eprom)");
        }
        #endregion

        #region private methods
        /// <summary>
        /// Turns one raw directory record (language, type, number and bitmap ints) into an
        /// IOamBlock made by blockFactory. It returns 0 with the block set, or 20503 with oamBlock
        /// null when the type is not one of the seven handled block types.
        /// </summary>
        private int CreateOamBlockFromBlkInfo(IOamBlockDirectory blockFactory, int blkInfoLanguage, int blkInfoType, int blkInfoNr, int blkInfoBitmap, out IOamBlock oamBlock)
        {
            // Set to null first so the out parameter is defined on the default path.
            oamBlock = null;
            OamBlockType oamBlockType = (OamBlockType)blkInfoType;
            switch (oamBlockType)
            {
                case OamBlockType.OB:
                case OamBlockType.DB:
                case OamBlockType.SDB:
                case OamBlockType.FC:
                case OamBlockType.SFC:
                case OamBlockType.FB:
                case OamBlockType.SFB:
                    {
                        OamBlockLanguage blockLanguage = (OamBlockLanguage)blkInfoLanguage;
                        OamBlockBitmaps oamBlockBitmaps = (OamBlockBitmaps)blkInfoBitmap;
                        // Location comes from the two low bitmap bits, with bit 0 checked first:
                        // bitmap 3 gives Online, 2 gives Offline, and 0 or 4 gives Unknown. The
                        // full bitmap is still stored on the block unchanged.
                        OamBlockLocation oamBlockLocation = OamBlockLocation.Unknown;
                        if ((blkInfoBitmap & 1) == 1)
                        {
                            oamBlockLocation = OamBlockLocation.Online;
                        }
                        else if ((blkInfoBitmap & 2) == 2)
                        {
                            oamBlockLocation = OamBlockLocation.Offline;
                        }
                        oamBlock = blockFactory.CreateBlock(oamBlockType, blkInfoNr, oamBlockLocation);
                        oamBlock.Bitmap = oamBlockBitmaps;
                        oamBlock.Language = blockLanguage;
                        return 0;
                    }
                // Unknown types are only traced; DirAllBlocks skips such records and leaves their
                // slot null.
                default:
                    m_Trace.Trace(string.Format("CreateOamBlockFromBlkInfo unknown blockType {0}", blkInfoType));
                    return 20503;
            }
        }
        #endregion

        #region public methods 
        /// <summary>
        /// Parses the block's LoadableBinary and copies the fields into header. Base fields go
        /// through IOnlineBlockHeader; producer, family, name, version, checksum and PLC type go
        /// through IExtOnlineBlockHeader. Null arguments or an empty binary return 20754, but a
        /// header lacking the extended interface throws NotSupportedException instead.
        /// </summary>
        public static int FillBlockHeader(IOamBlock blockObj, IOnlineBlockHeader header)
        {
            if (blockObj == null || header == null)
            {
                return 20754;
            }
            if (blockObj.LoadableBinary == null || blockObj.LoadableBinary.Length == 0)
            {
                return 20754;
            }
            IOnlineBlockHeader onlineBlockHeader = header;
            IExtOnlineBlockHeader extOnlineBlockHeader = header as IExtOnlineBlockHeader;
            if (extOnlineBlockHeader == null)
            {
                throw new NotSupportedException("header doesn't implement IExtOnlineBlockHeader");
            }
            // On a failed parse 20754 is returned before any assignment, so header keeps its old
            // values.
            if (!S7DWBlock.FillBlockHeader(blockObj.LoadableBinary, out long totalLength, out long codeLength, out long ssbLength, out long addinfoLength, out long localdataLength, out int pwd, out byte attribute, out bool khp, out ushort language, out byte[] updClass, out byte[] updTstamp, out string producer, out string family, out string name, out byte version, out int checkSum, out long plcType))
            {
                return 20754;
            }
            onlineBlockHeader.TotalLength = totalLength;
            onlineBlockHeader.CodeLength = codeLength;
            onlineBlockHeader.SsbLength = ssbLength;
            onlineBlockHeader.AddInfoLength = addinfoLength;
            onlineBlockHeader.LocalDataLength = localdataLength;
            onlineBlockHeader.Pwd = pwd;
            onlineBlockHeader.Attribute = attribute;
            // Timestamp1 takes updClass and Timestamp2 takes updTstamp, both as the arrays the
            // parser returned.
            onlineBlockHeader.Timestamp1 = updClass;
            onlineBlockHeader.Timestamp2 = updTstamp;
            onlineBlockHeader.KnowHowProtected = khp;
            extOnlineBlockHeader.Producer = producer;
            extOnlineBlockHeader.Family = family;
            extOnlineBlockHeader.Name = name;
            extOnlineBlockHeader.Version = version;
            extOnlineBlockHeader.CheckSum = checkSum;
            extOnlineBlockHeader.PlcType = plcType;
            // The ushort language is cast straight to the enum without a range check.
            onlineBlockHeader.Language = (OamBlockLanguage)language;
            return 0;
        }

        /// <summary>
        /// Returns 0 when headerArray is a valid header whose block number and type match blockObj.
        /// A nonzero ValidateHeader result is returned as is.
        /// </summary>
        public static int CompareBlockHeader(IOamBlock blockObj, byte[] headerArray)
        {
            if (blockObj == null || headerArray == null || headerArray.Length == 0)
            {
                return 20754;
            }
            int result = ValidateHeader(headerArray);
            int blockNr = 0;
            int blockType = 0;
            // The number and type are read from the array even when validation failed, but they
            // are only compared when it passed.
            S7DWBlock.CompareBlockHeader(headerArray, ref blockNr, ref blockType);
            if (result == 0)
            {
                if (blockObj.Number != blockNr)
                {
                    result = 20502;
                }
                // Checked after the number, so a mismatch in both returns 20503. For example,
                // block FC 5 against a header for DB 7 first sets 20502, then overwrites it with
                // 20503.
                if ((int)blockObj.Type != blockType)
                {
                    result = 20503;
                }
            }
            return result;
        }

        /// <summary>
        /// When both flags are set, the block type result 20503 overrides the header size result
        /// 20754.
        /// </summary>
        public static int ValidateHeader(byte[] headerBuffer)
        {
            // Starts at 0, so a buffer with neither flag set is reported valid.
            int result = 0;
            S7DWBlock.ValidateHeader(headerBuffer, out bool headersizeInvalid, out bool blocktypeInvalid);
            if (headersizeInvalid)
            {
                result = 20754;
            }
            if (blocktypeInvalid)
            {
                result = 20503;
            }
            return result;
        }

        /// <summary>
        /// Reads the record at indexOfBlock from a directory buffer and returns its fields through
        /// the ref arguments. A null or empty buffer gives 20754, and 20503 is returned when the
        /// wrapper rejects the read.
        /// </summary>
        public static int GetBlockInfo(byte[] resultDirAllBlocks, uint indexOfBlock, ref OamBlockType blockType, ref int blockNumber, ref OamBlockBitmaps blockBitmap, ref OamBlockLanguage blockLanguage)
        {
            if (resultDirAllBlocks == null || resultDirAllBlocks.Length == 0)
            {
                return 20754;
            }
            int resBlkType = 0;
            int resBlkLanguage = 0;
            int resBlkBitmap = 0;
            // blockNumber is passed straight to the wrapper. Type, language and bitmap go through
            // locals and are only assigned to the caller's variables after success.
            if (!S7DWBlock.GetBlockInfo(ref resBlkType, ref blockNumber, ref resBlkLanguage, ref resBlkBitmap, resultDirAllBlocks, indexOfBlock))
            {
                return 20503;
            }
            blockType = (OamBlockType)resBlkType;
            blockLanguage = (OamBlockLanguage)resBlkLanguage;
            blockBitmap = (OamBlockBitmaps)resBlkBitmap;
            return 0;
        }

        public static int GetBlockAndType(IOamBlock blockObj)
        {
            // Returns 20754 unless blockObj has a non-empty LoadableBinary; otherwise 0 after the
            // wrapper reads the binary.
            if (blockObj == null || blockObj.LoadableBinary == null || blockObj.LoadableBinary.Length == 0)
            {
                return 20754;
            }
            int blockNr = 0;
            int blockType = 0;
            S7DWBlock.GetBlockAndType(blockObj.LoadableBinary, ref blockNr, ref blockType);
            return 0;
        }

        /// <summary>
        /// Builds a jagged array with one row per directory entry of the requested type (or per
        /// entry for AllBlocks), each row holding that type's blocks. DirAllBlocks_dir1 returns the
        /// entry count, per-type block counts and type codes. For each chosen type,
        /// DirAllBlocks_dir2 yields the first block and DirAllBlocks_findnext the following ones
        /// until it returns nonzero.
        /// </summary>
        public int DirAllBlocks(IOamBlockDirectory blockDir, S7BlockType blockType, ref IOamBlock[][] blockList)
        {
            m_Trace.Trace(string.Format(">> S7Block::DirAllBlocks() search for {0} on the target", blockType));
            int numberOfEntries = 0;
            int[] blkCounter;
            int[] blockTypList;
            int blkInfoLanguage = 0;
            int blkInfoType = 0;
            int blkInfoNr = 0;
            int blkInfoBitmap = 0;
            uint numberOfBlocks = 0u;
            // Any dir1 failure is returned unchanged, with blockList untouched.
            int result = m_S7DwBlock.DirAllBlocks_dir1(out numberOfEntries, out blkCounter, out blockTypList);
            if (result != 0)
            {
                m_Trace.Trace(string.Format("<< S7Block::DirAllBlocks() s7blk_dir1 failed with {0}", result));
                return result;
            }
            // With no entries the caller's array is left as it was.
            if (numberOfEntries > 0)
            {
                // Rows are allocated for every entry even when only one type is wanted. Filled
                // rows are packed from index 0 and later rows stay null.
                blockList = new IOamBlock[numberOfEntries][];
            }
            IOamBlock oamBlock;
            // False only on the first dir2 call of the whole listing; after that it is true, so
            // later types continue the same search.
            bool continueSearch = false;
            int findNextResult = 0;
            int filledRows = 0;
            int slotIndex = 0;
            for (int i = 0; i < numberOfEntries; i++)
            {
                if (blockType == S7BlockType.AllBlocks || blockTypList[i] == (ushort)blockType)
                {
                    // The row is sized from the per-type count dir1 reported; for example,
                    // blkCounter[i] = 4 gives slots 0 to 3.
                    blockList[filledRows] = new IOamBlock[blkCounter[i]];
                    result = m_S7DwBlock.DirAllBlocks_dir2(continueSearch, blockTypList[i], blkCounter[i], ref blkInfoLanguage, ref blkInfoType, ref blkInfoNr, ref blkInfoBitmap, ref numberOfBlocks);
                    continueSearch = true;
                    if (result != 0)
                    {
                        m_Trace.Trace(string.Format("<< S7Block::DirAllBlocks() s7blk_dir2 failed with {0}", result));
                        return result;
                    }
                    // A record of an unhandled type is skipped and slotIndex does not move, so the
                    // row's trailing slots remain null.
                    if (CreateOamBlockFromBlkInfo(blockDir, blkInfoLanguage, blkInfoType, blkInfoNr, blkInfoBitmap, out oamBlock) == 0)
                    {
                        blockList[filledRows][slotIndex] = oamBlock;
                        slotIndex++;
                    }
                    // findNextResult is 0 on entry, so findnext is called at least once per row.
                    // The first nonzero result ends the row and is not treated as an error.
                    while (findNextResult == 0)
                    {
                        findNextResult = m_S7DwBlock.DirAllBlocks_findnext(ref blkInfoLanguage, ref blkInfoType, ref blkInfoNr, ref blkInfoBitmap, ref numberOfBlocks);
                        if (findNextResult == 0 && CreateOamBlockFromBlkInfo(blockDir, blkInfoLanguage, blkInfoType, blkInfoNr, blkInfoBitmap, out oamBlock) == 0)
                        {
                            blockList[filledRows][slotIndex] = oamBlock;
                            slotIndex++;
                        }
                    }
                    filledRows++;
                    // Reset so the next type's findnext loop runs; slotIndex restarts at the first
                    // slot of the new row.
                    findNextResult = 0;
                    slotIndex = 0;
                    // With a specific type the loop stops after the first matching entry, so only
                    // one row is filled.
                    if (blockType != S7BlockType.AllBlocks)
                    {
                        break;
                    }
                }
            }
            // Code 276 means no row was filled; with a specific type, unused rows stay null rather
            // than being trimmed.
            if (filledRows == 0)
            {
                m_Trace.Trace(string.Format("<< S7Block::DirAllBlocks() blocks of type {0} not found on the target", blockType));
                return 276;
            }
            // Here result holds the last dir2 return, which is 0, since a nonzero dir2 return
            // exits earlier.
            m_Trace.Trace(string.Format("<< S7Block::DirAllBlocks() finished with result {0}", result));
            return result;
        }

        public int DirAllBlocksEprom(ref byte[] blockBuffer, ref uint readBytes, ref uint numberOfBlocks)
        {
            m_Trace.Trace("S7Block::DirAllBlocksEprom()");
            // The caller's buffer and counters go straight to the wrapper.
            int result = m_S7DwBlock.DirAllBlocksEprom(ref blockBuffer, ref readBytes, ref numberOfBlocks);
            // A set ResultBufferTooSmall flag replaces the wrapper's return value with 20501.
            if (m_S7DwBlock.Results.ResultBufferTooSmall)
            {
                return 20501;
            }
            return result;
        }

        public int GetAllBlocksForChecksum(ref byte[] blockBuffer, ref uint readBytes)
        {
            m_Trace.Trace("S7Block::GetAllBlocksForChecksum()");
            // Fixed transfer size handed to the wrapper; no caller value changes it.
            int txSize = 288;
            int result = m_S7DwBlock.GetAllBlocksForChecksum(ref blockBuffer, ref readBytes, txSize);
            // The NoConnection flag wins over the wrapper's own return value and yields 20480.
            if (m_S7DwBlock.Results.NoConnection)
            {
                m_Trace.Trace("S7Block::GetAllBlocksForChecksum() no physical connection");
                return 20480;
            }
            return result;
        }

        /// <summary>
        /// Reads one block of a handled type into blockBuffer. A null block returns 20754 and other
        /// types return 20503. Without dynamicMode the wrapper gets zero for mode, request id and
        /// confirm id; otherwise these come from dynamicMode.
        /// </summary>
        public int ReadOamBlock(DynamicModeManager dynamicMode, IOamBlock blockObj, ref byte[] blockBuffer, OamBlockReadFlags readFlags)
        {
            m_Trace.Trace("S7Conn::ReadOamBlock()");
            // The message loop manager's window handle is passed to the wrapper call, as in the
            // other read, write, link and delete methods.
            nint window = S7MessageLoopManager.HWnd;
            if (blockObj == null)
            {
                return 20754;
            }
            switch (blockObj.Type)
            {
                default:
                    return 20503;
                case OamBlockType.OB:
                case OamBlockType.DB:
                case OamBlockType.SDB:
                case OamBlockType.FC:
                case OamBlockType.SFC:
                case OamBlockType.FB:
                case OamBlockType.SFB:
                    // Only Online counts as online; Offline and Unknown both read with isOnline
                    // false.
                    bool isOnline = blockObj.Location == OamBlockLocation.Online;
                    int blockNumber = blockObj.Number;
                    uint blockType = (uint)blockObj.Type;
                    // The block's LoadableBinary is passed in the name argument of the wrapper
                    // call.
                    byte[] oamBlockName = blockObj.LoadableBinary;
                    // The numeric value of the read flags is passed unchanged as the message
                    // argument.
                    uint magMessage = (uint)readFlags;
                    int result = ((dynamicMode == null) ? m_S7DwBlock.ReadOamBlock(window, 0, 0u, 0, blockNumber, blockType, oamBlockName, isOnline, ref blockBuffer, magMessage) : m_S7DwBlock.ReadOamBlock(window, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, blockNumber, blockType, oamBlockName, isOnline, ref blockBuffer, magMessage));
                    // When set, InvalidParameters replaces the wrapper's return value with 20754.
                    if (m_S7DwBlock.Results.InvalidParameters)
                    {
                        return 20754;
                    }
                    return result;
            }
        }

        /// <summary>
        /// Writes blockObj's LoadableBinary as a block of its own type and number. A null block or
        /// a missing or empty binary returns 20754 before the type check.
        /// </summary>
        public int WriteOamBlock(DynamicModeManager dynamicMode, IOamBlock blockObj, OamBlockWriteFlags writeFlags)
        {
            m_Trace.Trace("S7Conn::WriteOamBlock()");
            nint window = S7MessageLoopManager.HWnd;
            if (blockObj == null || blockObj.LoadableBinary == null || blockObj.LoadableBinary.Length == 0)
            {
                return 20754;
            }
            switch (blockObj.Type)
            {
                default:
                    return 20503;
                case OamBlockType.OB:
                case OamBlockType.DB:
                case OamBlockType.SDB:
                case OamBlockType.FC:
                case OamBlockType.SFC:
                case OamBlockType.FB:
                case OamBlockType.SFB:
                    {
                        int blockNumber = blockObj.Number;
                        uint blockType = (uint)blockObj.Type;
                        byte[] blockBuffer = blockObj.LoadableBinary;
                        uint magMessage = (uint)writeFlags;
                        int result = ((dynamicMode != null) ? m_S7DwBlock.WriteOamBlock(window, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, blockNumber, blockType, ref blockBuffer, magMessage) : m_S7DwBlock.WriteOamBlock(window, 0, 0u, 0, blockNumber, blockType, ref blockBuffer, magMessage));
                        if (m_S7DwBlock.Results.InvalidParameters)
                        {
                            return 20754;
                        }
                        // The buffer went by ref, so whatever array the wrapper left in it is
                        // stored back on the block. This is skipped when InvalidParameters
                        // returned early.
                        blockObj.LoadableBinary = blockBuffer;
                        return result;
                    }
            }
        }

        /// <summary>
        /// Writes a raw buffer as block blockType/blockNr; unlike WriteOamBlock, no block object is
        /// needed or updated.
        /// </summary>
        public int WriteBlock(DynamicModeManager dynamicMode, OamBlockType blockType, int blockNr, byte[] blockBuffer, OamBlockWriteFlags writeFlags)
        {
            m_Trace.Trace("S7Conn::WriteBlock()");
            nint window = S7MessageLoopManager.HWnd;
            if (blockBuffer == null || blockBuffer.Length == 0)
            {
                return 20754;
            }
            switch (blockType)
            {
                default:
                    return 20503;
                case OamBlockType.OB:
                case OamBlockType.DB:
                case OamBlockType.SDB:
                case OamBlockType.FC:
                case OamBlockType.SFC:
                case OamBlockType.FB:
                case OamBlockType.SFB:
                    {
                        uint magMessage = (uint)writeFlags;
                        int result = ((dynamicMode != null) ? m_S7DwBlock.WriteBlock(window, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, (uint)blockType, blockNr, ref blockBuffer, magMessage) : m_S7DwBlock.WriteBlock(window, 0, 0u, 0, (uint)blockType, blockNr, ref blockBuffer, magMessage));
                        // InvalidBlockNumber is checked first, so when both flags are set the
                        // result is 20502, not 20754.
                        if (m_S7DwBlock.Results.InvalidBlockNumber)
                        {
                            return 20502;
                        }
                        if (m_S7DwBlock.Results.InvalidParameters)
                        {
                            return 20754;
                        }
                        return result;
                    }
            }
        }

        /// <summary>
        /// Links in one block by type and number only. No location or binary is used, and the
        /// wrapper's return value is passed through without checking Results.
        /// </summary>
        public int LinkInOamBlock(DynamicModeManager dynamicMode, IOamBlock blockObj)
        {
            m_Trace.Trace("S7Conn::LinkInOamBlock()");
            nint window = S7MessageLoopManager.HWnd;
            if (blockObj == null)
            {
                return 20754;
            }
            switch (blockObj.Type)
            {
                default:
                    return 20503;
                case OamBlockType.OB:
                case OamBlockType.DB:
                case OamBlockType.SDB:
                case OamBlockType.FC:
                case OamBlockType.SFC:
                case OamBlockType.FB:
                case OamBlockType.SFB:
                    {
                        int blockNumber = blockObj.Number;
                        uint blockType = (uint)blockObj.Type;
                        if (dynamicMode == null)
                        {
                            return m_S7DwBlock.LinkInOamBlock(window, 0, 0u, 0, blockNumber, blockType);
                        }
                        return m_S7DwBlock.LinkInOamBlock(window, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, blockNumber, blockType);
                    }
            }
        }

        /// <summary>
        /// Deletes one block: Offline maps to area true and Online to false. An Unknown location
        /// returns 20754 without calling the wrapper.
        /// </summary>
        public int DeleteOamBlock(DynamicModeManager dynamicMode, IOamBlock blockObj)
        {
            m_Trace.Trace("S7Conn::DeleteOamBlock()");
            nint window = S7MessageLoopManager.HWnd;
            if (blockObj == null)
            {
                return 20754;
            }
            bool area;
            switch (blockObj.Type)
            {
                default:
                    return 20503;
                case OamBlockType.OB:
                case OamBlockType.DB:
                case OamBlockType.SDB:
                case OamBlockType.FC:
                case OamBlockType.SFC:
                case OamBlockType.FB:
                case OamBlockType.SFB:
                    switch (blockObj.Location)
                    {
                        case OamBlockLocation.Offline:
                            area = true;
                            break;
                        case OamBlockLocation.Online:
                            area = false;
                            break;
                        default:
                            return 20754;
                    }
                    int blockNumber = blockObj.Number;
                    uint blockType = (uint)blockObj.Type;
                    if (dynamicMode == null)
                    {
                        return m_S7DwBlock.DeleteOamBlock(window, 0, 0u, 0, blockNumber, blockType, area);
                    }
                    return m_S7DwBlock.DeleteOamBlock(window, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, blockNumber, blockType, area);
            }
        }

        /// <summary>
        /// Works like DeleteOamBlock but takes type, number and location directly.
        /// </summary>
        public int DeleteBlock(DynamicModeManager dynamicMode, OamBlockType blockType, int blockNr, OamBlockLocation location)
        {
            m_Trace.Trace("S7Conn::DeleteBlock()");
            // The range is checked before the type, so block 70000 or -1 returns 20502 even for an
            // unhandled type.
            if (blockNr > 65535 || blockNr < 0)
            {
                return 20502;
            }
            bool area;
            switch (blockType)
            {
                default:
                    return 20503;
                case OamBlockType.OB:
                case OamBlockType.DB:
                case OamBlockType.SDB:
                case OamBlockType.FC:
                case OamBlockType.SFC:
                case OamBlockType.FB:
                case OamBlockType.SFB:
                    switch (location)
                    {
                        case OamBlockLocation.Offline:
                            area = true;
                            break;
                        case OamBlockLocation.Online:
                            area = false;
                            break;
                        default:
                            return 20754;
                    }
                    if (dynamicMode == null)
                    {
                        return m_S7DwBlock.DeleteBlock(S7MessageLoopManager.HWnd, 0, 0u, 0, (uint)blockType, blockNr, area);
                    }
                    return m_S7DwBlock.DeleteBlock(S7MessageLoopManager.HWnd, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, (uint)blockType, blockNr, area);
            }
        }

        /// <summary>
        /// Passes only the window handle, with no checks or trace.
        /// </summary>
        public int CompressOamBlock()
        {
            return m_S7DwBlock.CompressOamBlock(S7MessageLoopManager.HWnd);
        }

        /// <summary>
        /// Links in several blocks in one wrapper call, copying numbers and types into parallel
        /// arrays while checking each type. Only OB, DB, SDB, FC and FB pass, so an SFC or SFB
        /// returns 20503 at the first such item with nothing sent. An empty collection sends count
        /// 0 with empty arrays.
        /// </summary>
        public int LinkInBlockMulti(DynamicModeManager dynamicMode, IOamBlockCollection blockCollection)
        {
            nint window = S7MessageLoopManager.HWnd;
            if (blockCollection == null)
            {
                return 20754;
            }
            int count = blockCollection.Count;
            int[] blockNrList = new int[count];
            uint[] blockTypeList = new uint[count];
            for (int i = 0; i < count; i++)
            {
                blockNrList[i] = blockCollection[i].Number;
                blockTypeList[i] = (uint)blockCollection[i].Type;
                switch (blockCollection[i].Type)
                {
                    case OamBlockType.OB:
                    case OamBlockType.DB:
                    case OamBlockType.SDB:
                    case OamBlockType.FC:
                    case OamBlockType.FB:
                        break;
                    default:
                        return 20503;
                }
            }
            return ((dynamicMode != null) ? m_S7DwBlock.LinkInBlockMulti(window, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, count, blockNrList, blockTypeList) : m_S7DwBlock.LinkInBlockMulti(window, 0, 0u, 0, count, blockNrList, blockTypeList));
        }

        /// <summary>
        /// Deletes several blocks in one call. An empty collection returns 20754, and when the
        /// wrapper reports EpromNotNull, any count other than one does too.
        /// </summary>
        public int DeleteBlockMulti(DynamicModeManager dynamicMode, IOamBlockCollection blockCollection)
        {
            nint window = S7MessageLoopManager.HWnd;
            int numOfCollectionMembers = 0;
            if (blockCollection == null || blockCollection.Count <= 0)
            {
                return 20754;
            }
            if (m_S7DwBlock.EpromNotNull && blockCollection.Count != 1)
            {
                return 20754;
            }
            numOfCollectionMembers = blockCollection.Count;
            bool area;
            // The first block's location sets the area for the whole list; the other blocks'
            // locations are not read.
            OamBlockLocation location = blockCollection[0].Location;
            switch (location)
            {
                case OamBlockLocation.Offline:
                    area = true;
                    break;
                case OamBlockLocation.Online:
                    area = false;
                    break;
                default:
                    return 20754;
            }
            int[] blockNrList = new int[numOfCollectionMembers];
            uint[] blockTypeList = new uint[numOfCollectionMembers];
            for (int i = 0; i < numOfCollectionMembers; i++)
            {
                blockNrList[i] = blockCollection[i].Number;
                blockTypeList[i] = (uint)blockCollection[i].Type;
                OamBlockType type = blockCollection[i].Type;
                // Accepts OB or any type whose numeric value is 10 to 15. The subtraction is cast
                // to uint, so values below 10 wrap to large numbers: 9 - 10 becomes 4294967295 and
                // fails the test.
                if (type == OamBlockType.OB || (uint)(type - 10) <= 5u)
                {
                    continue;
                }
                return 20503;
            }
            int result = ((dynamicMode != null) ? m_S7DwBlock.DeleteBlockMulti(window, dynamicMode.DynamicMode, dynamicMode.RequestId, dynamicMode.ConfirmId, numOfCollectionMembers, blockNrList, blockTypeList, area) : m_S7DwBlock.DeleteBlockMulti(window, 0, 0u, 0, numOfCollectionMembers, blockNrList, blockTypeList, area));
            // As in the single-block methods, InvalidParameters replaces the result with 20754.
            if (m_S7DwBlock.Results.InvalidParameters)
            {
                return 20754;
            }
            return result;
        }

        /// <summary>
        /// Sends at most 20 blocks in one PI link-in call, with no window or dynamic mode. An empty
        /// collection is allowed and sends count 0. The same five types as LinkInBlockMulti are
        /// accepted.
        /// </summary>
        public int PiServiceLinkIn(IOamBlockCollection blockCollection)
        {
            m_Trace.Trace("S7Block::PiServiceLinkIn()");
            if (blockCollection == null || blockCollection.Count > 20)
            {
                return 20754;
            }
            int count = blockCollection.Count;
            int[] blockNrList = new int[count];
            uint[] blockTypeList = new uint[count];
            for (int i = 0; i < count; i++)
            {
                blockNrList[i] = blockCollection[i].Number;
                blockTypeList[i] = (uint)blockCollection[i].Type;
                switch (blockCollection[i].Type)
                {
                    case OamBlockType.OB:
                    case OamBlockType.DB:
                    case OamBlockType.SDB:
                    case OamBlockType.FC:
                    case OamBlockType.FB:
                        break;
                    default:
                        return 20503;
                }
            }
            return m_S7DwBlock.PiServiceLinkIn(count, blockNrList, blockTypeList);
        }

        /// <summary>
        /// Single-block form with the same type set; the block number is passed unchecked.
        /// </summary>
        public int PiServiceLinkIn(OamBlockType blockType, int blockNr)
        {
            m_Trace.Trace("S7Block::PiServiceLinkIn()");
            switch (blockType)
            {
                case OamBlockType.OB:
                case OamBlockType.DB:
                case OamBlockType.SDB:
                case OamBlockType.FC:
                case OamBlockType.FB:
                    {
                        return m_S7DwBlock.PiServiceLinkIn((uint)blockType, blockNr);
                    }
                default:
                    return 20503;
            }
        }

        public int PiServiceLinkIn(OamBlockType blockType, int blockNr, string piName)
        {
            m_Trace.Trace("S7Block::PiServiceLinkIn()");
            // The name must be 5 to 9 characters long inclusive; a 4-character name returns 20754
            // before the type is checked.
            if (piName == null || piName.Length < 5 || piName.Length > 9)
            {
                return 20754;
            }
            switch (blockType)
            {
                case OamBlockType.OB:
                case OamBlockType.DB:
                case OamBlockType.SDB:
                case OamBlockType.FC:
                case OamBlockType.FB:
                    {
                        return m_S7DwBlock.PiServiceLinkIn((uint)blockType, blockNr, piName);
                    }
                default:
                    return 20503;
            }
        }
        #endregion
    }
}
