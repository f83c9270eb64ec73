// Stand-in for the driver wrapper assembly: S7DWEprom.
// Works on the simulated plant (S7DWPlant) instead of real devices.
using System;
using System.Collections.Generic;
using System.Net;

namespace Siemens.Automation.OnlineAccess.S7DosWrapper
{
    public class S7DWEprom : IDisposable
    {
        public S7DWEprom()
        {
        }
        public S7DWEprom(string localDevice, string epromString)
        {
        }
        void IDisposable.Dispose()
        {
        }
        public S7DWResults Results { get; set; }
        public string Mlfb { get; set; }
        public string ApplicationId { get; set; }
        public string MemoryType { get; set; }
        public short MemoryTypeInt16 { get; set; }
        public int FreeSpace { get; set; }
        public int UsedSpace { get; set; }
        public int NrOfBlocks { get; set; }
        public IntPtr Hs7dosIntPtr { get; set; }
        public string Device { get; set; }
        public S7DWBlockStore BlockStore { get; set; }
        public int Open(ushort dynMode, ushort openMode, byte[] resultBuffer, ref uint readBytes)
        {
            return default;
        }
        public int Ping(ushort dynMode)
        {
            return default;
        }
        public int InfoPing(ushort dynMode)
        {
            return default;
        }
        public int ReadDiagnosticData(out string serialNumber, out long dataState, out short dataType, out string orderNumber, out string applicationId, out short hardwareVersion, out long ramBoundary, out long checksum, out short applicationIdAddress, out short regionCount, out int numberOfRegions, out short[] regionType, out long[] regionOffset, out long[] regionSize, out long[] regionFreeSpace, out int[] regionCheckLevel, out short[] regionAffiliation, out long usedSpace, out long freeSpace, out long blockChecksum, out long plcOsLength, out short compCount, out short plcType, out short plcHardwareVersion, out short plcSoftwareVersion, out long hardwareEdition, out short softwareEdition, out long lastObjectEdition, out long currentObjectEdition, out string plcOrderNumber, out int numberOfComponents, out string[] compName, out long[] compSize, out long[] compOffset)
        {
            serialNumber = default;
            dataState = default;
            dataType = default;
            orderNumber = default;
            applicationId = default;
            hardwareVersion = default;
            ramBoundary = default;
            checksum = default;
            applicationIdAddress = default;
            regionCount = default;
            numberOfRegions = default;
            regionType = default;
            regionOffset = default;
            regionSize = default;
            regionFreeSpace = default;
            regionCheckLevel = default;
            regionAffiliation = default;
            usedSpace = default;
            freeSpace = default;
            blockChecksum = default;
            plcOsLength = default;
            compCount = default;
            plcType = default;
            plcHardwareVersion = default;
            plcSoftwareVersion = default;
            hardwareEdition = default;
            softwareEdition = default;
            lastObjectEdition = default;
            currentObjectEdition = default;
            plcOrderNumber = default;
            numberOfComponents = default;
            compName = default;
            compSize = default;
            compOffset = default;
            return default;
        }
        public static int IsPgWithIntPrommer()
        {
            return default;
        }
        public int GetHardwareData(ref byte[] epromBuffer)
        {
            return default;
        }
        public int GetBesyInfo(ref byte[] epromBuffer)
        {
            return default;
        }
        public int CheckEprom()
        {
            return default;
        }
        public int CheckBit(ref byte[] applicationBuffer, ref uint checksum, ref uint border, uint propertyFlag)
        {
            return default;
        }
        public int CheckBit(ref string applicationString, ref uint checksum, ref uint border, uint propertyFlag)
        {
            return default;
        }
        public int CheckBit(byte[] buffer, uint propertyFlag)
        {
            return default;
        }
        public bool SetDbInfoBlock(byte[] infoBlockBuffer)
        {
            return default;
        }
        public bool GetDbInfoBlock(ref byte[] infoBlockBuffer)
        {
            return default;
        }
        public int Boot()
        {
            return default;
        }
        public int ReadMemoryCardBytes(uint targetAddress, uint amount, ref byte[] epromBuffer, uint flags)
        {
            return default;
        }
        public int WriteMemoryCardBytes(uint targetAddress, uint amount, byte[] epromBuffer, uint flags)
        {
            return default;
        }
        public int ReadImage(uint targetAddress, uint amount, ref byte[] epromBuffer, uint flags)
        {
            return default;
        }
        public int WriteImage(uint targetAddress, uint amount, byte[] epromBuffer, uint flags)
        {
            return default;
        }
        public int KBmemory(ref string applicationString, ref uint checksum, uint propertyFlag)
        {
            return default;
        }
        public int BesyUpdate(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, string besyFileName, string appKenn, int storageFormat, int componentFormat)
        {
            return default;
        }
        public int Close(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId)
        {
            return default;
        }
    }
}
