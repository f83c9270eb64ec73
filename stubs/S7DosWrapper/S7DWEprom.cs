// Stand-in for the driver wrapper assembly: S7DWEprom, access to a memory card of the simulated
// plant (S7DWPlant.InsertMemoryCard) through the local device's card slot.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Siemens.Automation.OnlineAccess.S7DosWrapper
{
    /// <summary>
    /// Works on the card named at construction. Records it hands out (Open's result, hardware data,
    /// firmware info) are big-endian: order number 20 bytes ASCII, memory type u16, size u32, then
    /// for Open the application id 8 bytes ASCII; firmware info: application id 8 bytes, firmware
    /// length u32, component count u16. Checksums are byte sums.
    /// </summary>
    public class S7DWEprom : IDisposable
    {
        public const int FUNCTION_CLOSE = 30;
        private static readonly string[] s_TypeNames = { "UNKNOWN", "RAM", "FEPROM", "FLASH", "MMC" };

        private readonly S7DWTrace m_Trace = new S7DWTrace();
        private readonly S7DWResults m_Results = new S7DWResults();
        private readonly string m_CardName;
        private S7DWMemoryCard m_Card;

        public S7DWEprom()
        {
            m_Trace.Trace("S7DWEprom::S7DWEprom()");
        }

        public S7DWEprom(string localDevice, string epromString)
        {
            m_Trace.Trace("S7DWEprom::S7DWEprom(device, eprom)");
            Device = localDevice;
            m_CardName = epromString;
        }

        void IDisposable.Dispose()
        {
            m_Trace.Trace("S7DWEprom::Dispose()");
            Release();
        }

        public S7DWResults Results { get { return m_Results; } }
        public string Mlfb { get; private set; }
        public string ApplicationId { get; private set; }
        public string MemoryType { get; private set; }
        public short MemoryTypeInt16 { get; private set; }
        public int FreeSpace { get { return m_Card == null ? 0 : m_Card.Size - m_Card.UsedSpace; } }
        public int UsedSpace { get { return m_Card == null ? 0 : m_Card.UsedSpace; } }
        public int NrOfBlocks { get { return m_Card == null ? 0 : m_Card.Blocks.All.Count; } }
        public IntPtr Hs7dosIntPtr { get; private set; }
        public string Device { get; set; }

        /// <summary>
        /// The blocks of the open card; null while the card is not open.
        /// </summary>
        public S7DWBlockStore BlockStore { get; set; }

        public int Open(ushort dynMode, ushort openMode, byte[] resultBuffer, ref uint readBytes)
        {
            m_Trace.Trace("S7DWEprom::Open()");
            m_Results.Clear();
            if (openMode != 0 && openMode != 0x1001 && openMode != 0x1002)
            {
                m_Results.InvalidParameters = true;
                return S7DWDefines.ERROR_PARAMETER;
            }
            lock (S7DWPlant.Sync)
            {
                S7DWMemoryCard card = S7DWPlant.FindMemoryCard(Device, m_CardName);
                if (card == null)
                {
                    m_Results.ConnectionNotEstablished = true;
                    return S7DWDefines.ERROR_NO_CONNECT;
                }
                if (m_Card != null || card.OpenedBy != null)
                {
                    m_Results.CommandAlreadyActive = true;
                    return S7DWDefines.ERROR_COMMAND_ACTIVE;
                }
                byte[] record = Concat(HardwareRecord(card), Ascii(card.ApplicationId, 8));
                if (resultBuffer != null)
                {
                    if (resultBuffer.Length < record.Length)
                    {
                        m_Results.ResultBufferTooSmall = true;
                        return S7DWDefines.ERROR_READBUFFER_TOO_SMALL;
                    }
                    Array.Copy(record, resultBuffer, record.Length);
                    readBytes = (uint) record.Length;
                }
                card.OpenedBy = this;
                m_Card = card;
                BlockStore = card.Blocks;
                Hs7dosIntPtr = (IntPtr) S7DWPlant.Data.NextHandle++;
                Mlfb = card.OrderNumber;
                ApplicationId = card.ApplicationId;
                MemoryTypeInt16 = card.Type;
                MemoryType = card.Type >= 0 && card.Type < s_TypeNames.Length ? s_TypeNames[card.Type] : s_TypeNames[0];
            }
            return S7DWDefines.RET_OK;
        }

        public int Ping(ushort dynMode)
        {
            m_Trace.Trace("S7DWEprom::Ping()");
            return Reach();
        }

        public int InfoPing(ushort dynMode)
        {
            m_Trace.Trace("S7DWEprom::InfoPing()");
            return Reach();
        }

        public int ReadDiagnosticData(out string serialNumber, out long dataState, out short dataType, out string orderNumber, out string applicationId, out short hardwareVersion, out long ramBoundary, out long checksum, out short applicationIdAddress, out short regionCount, out int numberOfRegions, out short[] regionType, out long[] regionOffset, out long[] regionSize, out long[] regionFreeSpace, out int[] regionCheckLevel, out short[] regionAffiliation, out long usedSpace, out long freeSpace, out long blockChecksum, out long plcOsLength, out short compCount, out short plcType, out short plcHardwareVersion, out short plcSoftwareVersion, out long hardwareEdition, out short softwareEdition, out long lastObjectEdition, out long currentObjectEdition, out string plcOrderNumber, out int numberOfComponents, out string[] compName, out long[] compSize, out long[] compOffset)
        {
            m_Trace.Trace("S7DWEprom::ReadDiagnosticData()");
            int result = Begin();
            S7DWMemoryCard card = m_Card ?? new S7DWMemoryCard { Image = new byte[0] };
            bool firmware = card.FirmwareName != null;
            serialNumber = card.Name;
            dataState = card.UsedSpace > 0 ? 1 : 0;
            dataType = (short) (firmware ? 1 : 0);
            orderNumber = card.OrderNumber;
            applicationId = card.ApplicationId;
            hardwareVersion = 0;
            ramBoundary = card.Size;
            checksum = Sum(card.Image, card.Size);
            applicationIdAddress = 0;
            regionCount = 1;
            numberOfRegions = 1;
            regionType = new short[] { card.Type };
            regionOffset = new long[] { 0 };
            regionSize = new long[] { card.Size };
            regionFreeSpace = new long[] { card.Size - card.UsedSpace };
            regionCheckLevel = new int[] { 0 };
            regionAffiliation = new short[] { 0 };
            usedSpace = card.UsedSpace;
            freeSpace = card.Size - card.UsedSpace;
            blockChecksum = BlockChecksum(card);
            plcOsLength = card.FirmwareLength;
            numberOfComponents = firmware ? 1 : 0;
            compCount = (short) numberOfComponents;
            plcType = plcHardwareVersion = plcSoftwareVersion = softwareEdition = 0;
            hardwareEdition = lastObjectEdition = currentObjectEdition = 0;
            plcOrderNumber = null;
            compName = firmware ? new string[] { card.FirmwareName } : new string[0];
            compSize = firmware ? new long[] { card.FirmwareLength } : new long[0];
            compOffset = firmware ? new long[] { 0 } : new long[0];
            return result;
        }

        /// <summary>
        /// 1 when the PG/PC has an internal programmer, 0 when not.
        /// </summary>
        public static int IsPgWithIntPrommer()
        {
            S7DWTrace.TraceMe("S7DWEprom::IsPgWithIntPrommer()");
            return S7DWPlant.InternalProgrammer ? 1 : 0;
        }

        public int GetHardwareData(ref byte[] epromBuffer)
        {
            m_Trace.Trace("S7DWEprom::GetHardwareData()");
            int result = Begin();
            return result != S7DWDefines.RET_OK ? result : Hand(HardwareRecord(m_Card), ref epromBuffer);
        }

        public int GetBesyInfo(ref byte[] epromBuffer)
        {
            m_Trace.Trace("S7DWEprom::GetBesyInfo()");
            int result = Begin();
            if (result != S7DWDefines.RET_OK)
            {
                return result;
            }
            byte[] record = Concat(Ascii(m_Card.ApplicationId, 8), BigEndian(m_Card.FirmwareLength, 4), BigEndian(m_Card.FirmwareName != null ? 1 : 0, 2));
            return Hand(record, ref epromBuffer);
        }

        /// <summary>
        /// Checks the content: every block is a whole MC7 binary, the firmware fits the card.
        /// </summary>
        public int CheckEprom()
        {
            m_Trace.Trace("S7DWEprom::CheckEprom()");
            int result = Begin();
            if (result != S7DWDefines.RET_OK)
            {
                return result;
            }
            bool ok = m_Card.FirmwareLength <= m_Card.Size;
            foreach (S7DWStoredBlock block in m_Card.Blocks.All)
            {
                byte[] b = block.Binary;
                ok &= b.Length >= S7DWStoredBlock.HEADER_LENGTH && b[0] == 0x70 && b[1] == 0x70 && (int) BigEndian(b, 8, 4) == b.Length;
            }
            m_Results.InvalidParameters = !ok;
            return ok ? S7DWDefines.RET_OK : S7DWDefines.ERROR_PARAMETER;
        }

        public int CheckBit(ref byte[] applicationBuffer, ref uint checksum, ref uint border, uint propertyFlag)
        {
            m_Trace.Trace("S7DWEprom::CheckBit(buffer)");
            int result = Check(propertyFlag, ref checksum, ref border);
            if (result == S7DWDefines.RET_OK)
            {
                applicationBuffer = Ascii(m_Card.ApplicationId, 8);
            }
            return result;
        }

        public int CheckBit(ref string applicationString, ref uint checksum, ref uint border, uint propertyFlag)
        {
            m_Trace.Trace("S7DWEprom::CheckBit(string)");
            int result = Check(propertyFlag, ref checksum, ref border);
            if (result == S7DWDefines.RET_OK)
            {
                applicationString = m_Card.ApplicationId;
            }
            return result;
        }

        /// <summary>
        /// Compares the buffer (application id, 8 bytes; with flag 3 also the content checksum
        /// u32 after it) with the card.
        /// </summary>
        public int CheckBit(byte[] buffer, uint propertyFlag)
        {
            m_Trace.Trace("S7DWEprom::CheckBit(compare)");
            uint checksum = 0, border = 0;
            int result = Check(propertyFlag, ref checksum, ref border);
            if (result != S7DWDefines.RET_OK)
            {
                return result;
            }
            bool same = Encoding.ASCII.GetString(buffer, 0, Math.Min(8, buffer.Length)).TrimEnd('\0') == (m_Card.ApplicationId ?? "");
            if (propertyFlag == 3)
            {
                same &= buffer.Length >= 12 && BigEndian(buffer, 8, 4) == checksum;
            }
            m_Results.InvalidParameters = !same;
            return same ? S7DWDefines.RET_OK : S7DWDefines.ERROR_PARAMETER;
        }

        public bool SetDbInfoBlock(byte[] infoBlockBuffer)
        {
            m_Trace.Trace("S7DWEprom::SetDbInfoBlock()");
            if (Begin() != S7DWDefines.RET_OK || infoBlockBuffer == null || infoBlockBuffer.Length == 0)
            {
                return false;
            }
            m_Card.DbInfoBlock = (byte[]) infoBlockBuffer.Clone();
            return true;
        }

        public bool GetDbInfoBlock(ref byte[] infoBlockBuffer)
        {
            m_Trace.Trace("S7DWEprom::GetDbInfoBlock()");
            if (Begin() != S7DWDefines.RET_OK || m_Card.DbInfoBlock == null)
            {
                return false;
            }
            infoBlockBuffer = (byte[]) m_Card.DbInfoBlock.Clone();
            return true;
        }

        /// <summary>
        /// Restarts the card's station: its blocks become the card's blocks (linked in), state RUN.
        /// </summary>
        public int Boot()
        {
            m_Trace.Trace("S7DWEprom::Boot()");
            int result = Begin();
            if (result != S7DWDefines.RET_OK)
            {
                return result;
            }
            S7DWStation station = m_Card.Station;
            if (station == null)
            {
                m_Results.ConnectionNotEstablished = true;
                return S7DWDefines.ERROR_NO_CONNECT;
            }
            lock (S7DWPlant.Sync)
            {
                station.Blocks.Clear();
                foreach (S7DWStoredBlock block in m_Card.Blocks.All)
                {
                    station.Blocks.Put(new S7DWStoredBlock { Type = block.Type, Number = block.Number, Binary = (byte[]) block.Binary.Clone(), Bitmap = S7DWStoredBlock.BITMAP_ONLINE });
                }
                station.OperatingState = S7DWStation.STATE_RUN;
            }
            return S7DWDefines.RET_OK;
        }

        public int ReadMemoryCardBytes(uint targetAddress, uint amount, ref byte[] epromBuffer, uint flags)
        {
            m_Trace.Trace("S7DWEprom::ReadMemoryCardBytes()");
            return Read(targetAddress, amount, ref epromBuffer);
        }

        public int WriteMemoryCardBytes(uint targetAddress, uint amount, byte[] epromBuffer, uint flags)
        {
            m_Trace.Trace("S7DWEprom::WriteMemoryCardBytes()");
            return Write(targetAddress, amount, epromBuffer);
        }

        public int ReadImage(uint targetAddress, uint amount, ref byte[] epromBuffer, uint flags)
        {
            m_Trace.Trace("S7DWEprom::ReadImage()");
            return Read(targetAddress, amount, ref epromBuffer);
        }

        public int WriteImage(uint targetAddress, uint amount, byte[] epromBuffer, uint flags)
        {
            m_Trace.Trace("S7DWEprom::WriteImage()");
            return Write(targetAddress, amount, epromBuffer);
        }

        /// <summary>
        /// Application id and the checksum over the whole card memory, bytes and blocks (flag 3; 0
        /// with flag 2).
        /// </summary>
        public int KBmemory(ref string applicationString, ref uint checksum, uint propertyFlag)
        {
            m_Trace.Trace("S7DWEprom::KBmemory()");
            uint content = 0, border = 0;
            int result = Check(propertyFlag, ref content, ref border);
            if (result == S7DWDefines.RET_OK)
            {
                applicationString = m_Card.ApplicationId;
                checksum = propertyFlag == 3 ? Sum(m_Card.Image, m_Card.Size) + BlockChecksum(m_Card) : 0;
            }
            return result;
        }

        /// <summary>
        /// Writes the firmware file onto the card in place of its content.
        /// </summary>
        public int BesyUpdate(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, string besyFileName, string appKenn, int storageFormat, int componentFormat)
        {
            m_Trace.Trace("S7DWEprom::BesyUpdate()");
            int result = Begin();
            if (result != S7DWDefines.RET_OK)
            {
                return result;
            }
            byte[] firmware = File.Exists(besyFileName) ? File.ReadAllBytes(besyFileName) : null;
            if (firmware == null || firmware.Length > m_Card.Size)
            {
                m_Results.InvalidParameters = true;
                return S7DWDefines.ERROR_PARAMETER;
            }
            lock (S7DWPlant.Sync)
            {
                m_Card.Blocks.Clear();
                Array.Clear(m_Card.Image, 0, m_Card.Image.Length);
                Array.Copy(firmware, m_Card.Image, firmware.Length);
                m_Card.FirmwareName = Path.GetFileName(besyFileName);
                m_Card.FirmwareLength = firmware.Length;
                m_Card.ApplicationId = ApplicationId = appKenn;
            }
            if (dynMode == 2)
            {
                S7DWPlant.CompleteAsync(hWnd, requestId, confirmId, 0, new byte[0], 0);
            }
            return S7DWDefines.RET_OK;
        }

        public int Close(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId)
        {
            m_Trace.Trace("S7DWEprom::Close()");
            int result = Begin();
            if (result != S7DWDefines.RET_OK)
            {
                return result;
            }
            Release();
            if (dynMode == 2)
            {
                S7DWPlant.CompleteAsync(hWnd, requestId, confirmId, FUNCTION_CLOSE, new byte[0], 0);
            }
            return S7DWDefines.RET_OK;
        }

        private void Release()
        {
            lock (S7DWPlant.Sync)
            {
                if (m_Card != null)
                {
                    m_Card.OpenedBy = null;
                }
                m_Card = null;
                BlockStore = null;
                Hs7dosIntPtr = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Clears the flags; ERROR_NO_OBJECT (ConnectionNotEstablished) when the card is not open.
        /// </summary>
        private int Begin()
        {
            m_Results.Clear();
            if (m_Card == null)
            {
                m_Results.ConnectionNotEstablished = true;
                return S7DWDefines.ERROR_NO_OBJECT;
            }
            return S7DWDefines.RET_OK;
        }

        private int Reach()
        {
            m_Results.Clear();
            S7DWMemoryCard card = S7DWPlant.FindMemoryCard(Device, m_CardName);
            if (card == null)
            {
                m_Results.ConnectionNotEstablished = true;
                return S7DWDefines.ERROR_NO_CONNECT;
            }
            if (card.OpenedBy != null && card.OpenedBy != this)
            {
                m_Results.CommandAlreadyActive = true;
                return S7DWDefines.ERROR_COMMAND_ACTIVE;
            }
            return S7DWDefines.RET_OK;
        }

        /// <summary>
        /// Flag 2: border only; flag 3: border and content checksum; other flags are invalid.
        /// The border is the end of the used space, the content checksum covers the firmware
        /// bytes and the block binaries.
        /// </summary>
        private int Check(uint propertyFlag, ref uint checksum, ref uint border)
        {
            int result = Begin();
            if (result != S7DWDefines.RET_OK)
            {
                return result;
            }
            if (propertyFlag != 2 && propertyFlag != 3)
            {
                m_Results.InvalidParameters = true;
                return S7DWDefines.ERROR_PARAMETER;
            }
            border = (uint) m_Card.UsedSpace;
            checksum = propertyFlag == 3 ? Sum(m_Card.Image, m_Card.FirmwareLength) + BlockChecksum(m_Card) : 0;
            return S7DWDefines.RET_OK;
        }

        private int Read(uint address, uint amount, ref byte[] buffer)
        {
            int result = Span(address, amount);
            if (result == S7DWDefines.RET_OK)
            {
                byte[] data = new byte[amount];
                Array.Copy(m_Card.Image, address, data, 0, amount);
                result = Hand(data, ref buffer);
            }
            return result;
        }

        private int Write(uint address, uint amount, byte[] buffer)
        {
            int result = Span(address, amount);
            if (result == S7DWDefines.RET_OK && (buffer == null || buffer.Length < amount))
            {
                m_Results.InvalidParameters = true;
                result = S7DWDefines.ERROR_PARAMETER;
            }
            if (result == S7DWDefines.RET_OK)
            {
                Array.Copy(buffer, 0, m_Card.Image, address, amount);
            }
            return result;
        }

        private int Span(uint address, uint amount)
        {
            int result = Begin();
            if (result == S7DWDefines.RET_OK && (amount == 0 || (ulong) address + amount > (ulong) m_Card.Size))
            {
                m_Results.InvalidParameters = true;
                result = S7DWDefines.ERROR_PARAMETER;
            }
            return result;
        }

        /// <summary>
        /// Copies data into the caller's buffer (a new one when it is null); a shorter buffer
        /// gives ERROR_READBUFFER_TOO_SMALL.
        /// </summary>
        private int Hand(byte[] data, ref byte[] buffer)
        {
            if (buffer == null)
            {
                buffer = new byte[data.Length];
            }
            if (buffer.Length < data.Length)
            {
                m_Results.ResultBufferTooSmall = true;
                return S7DWDefines.ERROR_READBUFFER_TOO_SMALL;
            }
            Array.Copy(data, buffer, data.Length);
            return S7DWDefines.RET_OK;
        }

        private static byte[] HardwareRecord(S7DWMemoryCard card)
        {
            return Concat(Ascii(card.OrderNumber, 20), BigEndian(card.Type, 2), BigEndian(card.Size, 4));
        }

        private static uint BlockChecksum(S7DWMemoryCard card)
        {
            uint sum = 0;
            foreach (S7DWStoredBlock block in card.Blocks.All)
            {
                sum += Sum(block.Binary, block.Binary.Length);
            }
            return sum;
        }

        private static uint Sum(byte[] data, int count)
        {
            uint sum = 0;
            for (int i = 0; i < count; i++)
            {
                sum += data[i];
            }
            return sum;
        }

        private static byte[] Ascii(string text, int length)
        {
            byte[] bytes = new byte[length];
            Encoding.ASCII.GetBytes(text ?? "", 0, Math.Min(length, (text ?? "").Length), bytes, 0);
            return bytes;
        }

        private static byte[] BigEndian(long value, int length)
        {
            byte[] bytes = new byte[length];
            for (int i = length - 1; i >= 0; i--, value >>= 8)
            {
                bytes[i] = (byte) value;
            }
            return bytes;
        }

        private static uint BigEndian(byte[] data, int offset, int length)
        {
            uint value = 0;
            for (int i = 0; i < length; i++)
            {
                value = (value << 8) | data[offset + i];
            }
            return value;
        }

        private static byte[] Concat(params byte[][] parts)
        {
            List<byte> all = new List<byte>();
            foreach (byte[] part in parts)
            {
                all.AddRange(part);
            }
            return all.ToArray();
        }
    }
}
