// Stand-in for the driver wrapper assembly: S7DWBlock.
// Works on the simulated plant (S7DWPlant) instead of real devices.
using System;
using System.Collections.Generic;
using System.Net;

namespace Siemens.Automation.OnlineAccess.S7DosWrapper
{
    public class S7DWBlock
    {
        public S7DWBlock(S7DWConn conn)
        {
        }
        public S7DWBlock(S7DWEprom eprom)
        {
        }
        public S7DWResults Results { get; set; }
        public bool EpromNotNull { get; set; }
        public static bool FillBlockHeader(byte[] loadableBinary, out long totalLength, out long codeLength, out long ssbLength, out long addinfoLength, out long localdataLength, out int pwd, out byte attribute, out bool khp, out ushort language, out byte[] updClass, out byte[] updTstamp, out string producer, out string family, out string name, out byte version, out int checkSum, out long plcType)
        {
            totalLength = default;
            codeLength = default;
            ssbLength = default;
            addinfoLength = default;
            localdataLength = default;
            pwd = default;
            attribute = default;
            khp = default;
            language = default;
            updClass = default;
            updTstamp = default;
            producer = default;
            family = default;
            name = default;
            version = default;
            checkSum = default;
            plcType = default;
            return default;
        }
        public static void CompareBlockHeader(byte[] headerArray, ref int blockNr, ref int blockType)
        {
        }
        public static void ValidateHeader(byte[] headerBuffer, out bool headersizeInvalid, out bool blocktypeInvalid)
        {
            headersizeInvalid = default;
            blocktypeInvalid = default;
        }
        public static bool GetBlockInfo(ref int blockType, ref int blockNumber, ref int blockLanguage, ref int blockBitmap, byte[] resultDirAllBlocks, uint indexOfBlock)
        {
            return default;
        }
        public static void GetBlockAndType(byte[] loadableBinary, ref int blockNr, ref int blockType)
        {
        }
        public int DirAllBlocks_dir1(out int numberOfEntries, out int[] blkCounter, out int[] blockTypList)
        {
            numberOfEntries = default;
            blkCounter = default;
            blockTypList = default;
            return default;
        }
        public int DirAllBlocks_dir2(bool continueSearch, int blockType, int blkCounter, ref int blkInfoLanguage, ref int blkInfoType, ref int blkInfoNr, ref int blkInfoBitmap, ref uint numberOfBlocks)
        {
            return default;
        }
        public int DirAllBlocks_findnext(ref int blkInfoLanguage, ref int blkInfoType, ref int blkInfoNr, ref int blkInfoBitmap, ref uint numberOfBlocks)
        {
            return default;
        }
        public int DirAllBlocksEprom(ref byte[] blockBuffer, ref uint readBytes, ref uint numberOfBlocks)
        {
            return default;
        }
        public int GetAllBlocksForChecksum(ref byte[] blockBuffer, ref uint readBytes, int txSize)
        {
            return default;
        }
        public int ReadOamBlock(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, int blockNumber, uint blockType, byte[] blockName, bool isOnline, ref byte[] blockBuffer, uint flags)
        {
            return default;
        }
        public int WriteOamBlock(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, int blockNumber, uint blockType, ref byte[] blockBuffer, uint flags)
        {
            return default;
        }
        public int WriteBlock(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, uint blockType, int blockNumber, ref byte[] blockBuffer, uint flags)
        {
            return default;
        }
        public int LinkInOamBlock(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, int blockNumber, uint blockType)
        {
            return default;
        }
        public int DeleteOamBlock(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, int blockNumber, uint blockType, bool area)
        {
            return default;
        }
        public int DeleteBlock(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, uint blockType, int blockNumber, bool area)
        {
            return default;
        }
        public int CompressOamBlock(IntPtr hWnd)
        {
            return default;
        }
        public int LinkInBlockMulti(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, int count, int[] blockNrList, uint[] blockTypeList)
        {
            return default;
        }
        public int DeleteBlockMulti(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, int count, int[] blockNrList, uint[] blockTypeList, bool area)
        {
            return default;
        }
        public int PiServiceLinkIn(int count, int[] blockNrList, uint[] blockTypeList)
        {
            return default;
        }
        public int PiServiceLinkIn(uint blockType, int blockNumber)
        {
            return default;
        }
        public int PiServiceLinkIn(uint blockType, int blockNumber, string piName)
        {
            return default;
        }
    }
}
