// Stand-in for the driver wrapper assembly: S7DWDataset.
// Works on the simulated plant (S7DWPlant) instead of real devices: DP and PNIO datasets are kept
// on the connected station, IE datasets on the Ethernet node with the given MAC address.
using System;
using System.Linq;

namespace Siemens.Automation.OnlineAccess.S7DosWrapper
{
    public class S7DWDataset
    {
        private readonly S7DWTrace m_Trace = new S7DWTrace();
        private readonly S7DWConn m_Conn;

        public S7DWDataset()
        {
        }
        public S7DWDataset(S7DWConn conn)
        {
            m_Conn = conn;
        }
        public S7DWResults Results { get; set; } = new S7DWResults();

        /// <summary>
        /// Dynamic mode 2: keeps the result under the request id and posts WM_USER; true when it
        /// did.
        /// </summary>
        internal static bool CompleteIfAsync(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, byte[] result)
        {
            if (dynMode != 2)
            {
                return false;
            }
            result = result ?? new byte[0];
            S7DWPlant.CompleteAsync(hWnd, requestId, confirmId, 0, result, (uint) result.Length);
            return true;
        }

        /// <summary>
        /// Copies data into the buffer (capacity bytes at most, -1 for the buffer's length; a
        /// null buffer is replaced when no capacity is given) and counts what was copied.
        /// </summary>
        private int Deliver(byte[] data, ref byte[] buffer, int capacity, ref long readBytes)
        {
            if (buffer == null && capacity < 0)
            {
                buffer = new byte[data.Length];
            }
            int n = Math.Min(data.Length, buffer == null ? 0 : capacity < 0 ? buffer.Length : Math.Min(capacity, buffer.Length));
            Array.Copy(data, buffer ?? new byte[0], n);
            readBytes = n;
            if (n < data.Length)
            {
                Results.ResultBufferTooSmall = true;
                return 20501;
            }
            return 0;
        }

        private int Read(int kind, int slot, int subslot, int index, ref byte[] buffer, int capacity, ref long readBytes, IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId)
        {
            Results.Clear();
            S7DWStation station = S7DWStation.Of(m_Conn, Results);
            if (station == null)
            {
                return 20480;
            }
            byte[] data;
            lock (S7DWPlant.Sync)
            {
                if (!station.Datasets.TryGetValue(Tuple.Create(kind, slot, subslot, index), out data))
                {
                    Results.ItemNotAvailable = true;
                    return 20781;
                }
            }
            return CompleteIfAsync(hWnd, dynMode, requestId, confirmId, data) ? 0 : Deliver(data, ref buffer, capacity, ref readBytes);
        }

        private int Write(int kind, int slot, int subslot, int index, byte[] data, IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId)
        {
            Results.Clear();
            S7DWStation station = S7DWStation.Of(m_Conn, Results);
            if (station == null)
            {
                return 20480;
            }
            if (data == null)
            {
                Results.InvalidParameters = true;
                return 20754;
            }
            lock (S7DWPlant.Sync)
            {
                station.Datasets[Tuple.Create(kind, slot, subslot, index)] = (byte[]) data.Clone();
            }
            CompleteIfAsync(hWnd, dynMode, requestId, confirmId, null);
            return 0;
        }

        public int ReadDptDataset(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, ushort slot, ushort index, ref byte[] resBuffer, ref long readBytes)
        {
            m_Trace.Trace("S7DWDataset::ReadDptDataset()");
            return Read(S7DWStation.DATASET_DP, slot, 0, index, ref resBuffer, -1, ref readBytes, hWnd, dynMode, requestId, confirmId);
        }
        public int ReadDptDataset(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, ref byte[] resBuffer, ushort slot, ushort index, ref long readBytes)
        {
            m_Trace.Trace("S7DWDataset::ReadDptDataset()");
            return Read(S7DWStation.DATASET_DP, slot, 0, index, ref resBuffer, -1, ref readBytes, hWnd, dynMode, requestId, confirmId);
        }
        public int WriteDptDataset(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, ushort slot, ushort index, ref byte[] requestBuffer, int writeFlags)
        {
            m_Trace.Trace("S7DWDataset::WriteDptDataset()");
            return Write(S7DWStation.DATASET_DP, slot, 0, index, requestBuffer, hWnd, dynMode, requestId, confirmId);
        }
        /// <summary>
        /// No DPV1 error codes come back: a failing write here never reached a slave.
        /// </summary>
        public int WriteDptDataset(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, byte[] requestBuffer, ushort slot, ushort index, out byte[] dpv1ErrorCodes, int writeFlags)
        {
            m_Trace.Trace("S7DWDataset::WriteDptDataset()");
            dpv1ErrorCodes = null;
            return Write(S7DWStation.DATASET_DP, slot, 0, index, requestBuffer, hWnd, dynMode, requestId, confirmId);
        }
        public int WriteDptDataset(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, ushort slot, ushort index, ref byte[] requestBuffer, ref byte[] resultBuffer, int writeFlags)
        {
            m_Trace.Trace("S7DWDataset::WriteDptDataset()");
            return Write(S7DWStation.DATASET_DP, slot, 0, index, requestBuffer, hWnd, dynMode, requestId, confirmId);
        }
        public int WriteDptDataset(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, byte[] requestBuffer, ushort slot, ushort index, ref byte[] dpv1ErrorCodes, ref byte[] resultBuffer, int writeFlags)
        {
            m_Trace.Trace("S7DWDataset::WriteDptDataset()");
            return Write(S7DWStation.DATASET_DP, slot, 0, index, requestBuffer, hWnd, dynMode, requestId, confirmId);
        }
        public int ReadPnioDataset(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, ushort slot, ushort subslot, ushort index, byte[] resBuffer, ref long readBytes)
        {
            m_Trace.Trace("S7DWDataset::ReadPnioDataset()");
            return Read(S7DWStation.DATASET_PNIO, slot, subslot, index, ref resBuffer, resBuffer == null ? 0 : -1, ref readBytes, hWnd, dynMode, requestId, confirmId);
        }
        /// <summary>
        /// pnioErrorCodes gets the PNIO status: zeros when read, read error 0xDE 0x80 0xB0 (invalid
        /// index) when the device has no such dataset.
        /// </summary>
        public int ReadPnioDataset(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, ushort slot, ushort subslot, ushort index, byte[] resBuffer, ref long readBytes, ref byte[] pnioErrorCodes)
        {
            m_Trace.Trace("S7DWDataset::ReadPnioDataset()");
            int ret = Read(S7DWStation.DATASET_PNIO, slot, subslot, index, ref resBuffer, resBuffer == null ? 0 : -1, ref readBytes, hWnd, dynMode, requestId, confirmId);
            if (ret == 0 || Results.ItemNotAvailable)
            {
                pnioErrorCodes = ret == 0 ? new byte[4] : new byte[] { 0xDE, 0x80, 0xB0, 0x00 };
            }
            return ret;
        }
        public int ReadPnioDataset(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, int recordLength, byte[] recordInt, ushort slot, ushort subslot, ushort index, ref long readBytes)
        {
            m_Trace.Trace("S7DWDataset::ReadPnioDataset()");
            return Read(S7DWStation.DATASET_PNIO, slot, subslot, index, ref recordInt, Math.Max(recordLength, 0), ref readBytes, hWnd, dynMode, requestId, confirmId);
        }
        /// <summary>
        /// The AR UUID must be 32 hex digits (ASCII, optionally zero-terminated).
        /// </summary>
        public int ReadPnioDatasetARUUID(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, ushort slot, ushort subslot, ushort index, byte[] arUuId, byte[] resBuffer, ref long readBytes)
        {
            m_Trace.Trace("S7DWDataset::ReadPnioDatasetARUUID()");
            if (arUuId == null || arUuId.Length < 32 || (arUuId.Length > 32 && arUuId[32] != 0) || !arUuId.Take(32).All(b => Uri.IsHexDigit((char) b)))
            {
                Results.Clear();
                Results.InvalidParameters = true;
                return 20754;
            }
            return Read(S7DWStation.DATASET_PNIO, slot, subslot, index, ref resBuffer, resBuffer == null ? 0 : -1, ref readBytes, hWnd, dynMode, requestId, confirmId);
        }
        public int WritePnioDataset(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, ushort slot, ushort subslot, ushort index, byte[] requestBuffer)
        {
            m_Trace.Trace("S7DWDataset::WritePnioDataset()");
            return Write(S7DWStation.DATASET_PNIO, slot, subslot, index, requestBuffer, hWnd, dynMode, requestId, confirmId);
        }
        /// <summary>
        /// pnioErrorCodes gets the PNIO status (zeros) when the device took the dataset.
        /// </summary>
        public int WritePnioDataset(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, ushort slot, ushort subslot, ushort index, byte[] requestBuffer, ref byte[] pnioErrorCodes)
        {
            m_Trace.Trace("S7DWDataset::WritePnioDataset()");
            int ret = Write(S7DWStation.DATASET_PNIO, slot, subslot, index, requestBuffer, hWnd, dynMode, requestId, confirmId);
            if (ret == 0)
            {
                pnioErrorCodes = new byte[4];
            }
            return ret;
        }
        public int WritePnioDataset(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, byte[] requestBuffer, ushort slot, ushort subslot, ushort index)
        {
            m_Trace.Trace("S7DWDataset::WritePnioDataset()");
            return Write(S7DWStation.DATASET_PNIO, slot, subslot, index, requestBuffer, hWnd, dynMode, requestId, confirmId);
        }

        private S7DWIeNode Node(byte[] macAddress)
        {
            S7DWIeNode node = S7DWPlant.FindEthernetNode(macAddress);
            if (node == null)
            {
                Results.InvalidAddress = true;
            }
            return node;
        }

        private int IeRead(byte[] macAddress, int slot, int index, ref byte[] buffer, ref long readBytes, IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId)
        {
            Results.Clear();
            S7DWIeNode node = Node(macAddress);
            if (node == null)
            {
                return 20755;
            }
            byte[] data;
            lock (S7DWPlant.Sync)
            {
                if (!node.Datasets.TryGetValue(Tuple.Create(slot, index), out data))
                {
                    Results.ItemNotAvailable = true;
                    return 20781;
                }
            }
            return CompleteIfAsync(hWnd, dynMode, requestId, confirmId, data) ? 0 : Deliver(data, ref buffer, -1, ref readBytes);
        }

        /// <summary>
        /// Writes the dataset to the node; readBack is true once the node holds it.
        /// </summary>
        private int IeWrite(byte[] macAddress, int slot, int index, byte[] data, out bool readBack, IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId)
        {
            Results.Clear();
            readBack = false;
            S7DWIeNode node = Node(macAddress);
            if (node == null)
            {
                return 20755;
            }
            if (data == null)
            {
                Results.InvalidParameters = true;
                return 20754;
            }
            Tuple<int, int> key = Tuple.Create(slot, index);
            lock (S7DWPlant.Sync)
            {
                node.Datasets[key] = (byte[]) data.Clone();
            }
            readBack = true;
            CompleteIfAsync(hWnd, dynMode, requestId, confirmId, null);
            return 0;
        }

        /// <summary>
        /// Splits the raw request overlay: MAC 6 bytes, slot u16, index u16, then data
        /// (big-endian); false (InvalidParameters) when it is shorter than that.
        /// </summary>
        private bool Overlay(byte[] requestBuffer, out byte[] mac, out int slot, out int index, out byte[] data)
        {
            mac = data = null;
            slot = index = 0;
            if (requestBuffer == null || requestBuffer.Length < 10)
            {
                Results.Clear();
                Results.InvalidParameters = true;
                return false;
            }
            mac = requestBuffer.Take(6).ToArray();
            slot = (requestBuffer[6] << 8) | requestBuffer[7];
            index = (requestBuffer[8] << 8) | requestBuffer[9];
            data = requestBuffer.Skip(10).ToArray();
            return true;
        }

        public int ReadIeDataset(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, byte[] macAddress, bool useCd7, ref byte[] resBuffer, short slot, short index, ref long readBytes, uint ieFlags, ref bool resourceReadBack)
        {
            m_Trace.Trace("S7DWDataset::ReadIeDataset()");
            int ret = IeRead(macAddress, slot, index, ref resBuffer, ref readBytes, hWnd, dynMode, requestId, confirmId);
            resourceReadBack = false;
            return ret;
        }
        public int ReadIeDataset(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, byte[] macAddress, bool useCd7, short slot, short index, uint ieFlags, ref byte[] resultBuffer, ref long readBytes, ref bool resourceReadBack)
        {
            m_Trace.Trace("S7DWDataset::ReadIeDataset()");
            int ret = IeRead(macAddress, slot, index, ref resultBuffer, ref readBytes, hWnd, dynMode, requestId, confirmId);
            resourceReadBack = false;
            return ret;
        }
        public int ReadIeDataset(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, byte[] requestBuffer, uint ieFlags, ref byte[] resultBuffer, ref long readBytes)
        {
            m_Trace.Trace("S7DWDataset::ReadIeDataset()");
            byte[] mac, data;
            int slot, index;
            return Overlay(requestBuffer, out mac, out slot, out index, out data) ? IeRead(mac, slot, index, ref resultBuffer, ref readBytes, hWnd, dynMode, requestId, confirmId) : 20754;
        }
        public int WriteIeDataset(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, byte[] macAddress, bool useCd7, ref byte[] datasetBuffer, short slot, short index, uint ieFlags, ref bool resourceReadBack)
        {
            m_Trace.Trace("S7DWDataset::WriteIeDataset()");
            bool readBack;
            int ret = IeWrite(macAddress, slot, index, datasetBuffer, out readBack, hWnd, dynMode, requestId, confirmId);
            resourceReadBack = !readBack;
            return ret;
        }
        public int WriteIeDataset(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, byte[] macAddress, bool useCd7, short slot, short index, byte[] datasetBuffer, uint ieFlags, ref bool resourceReadBack)
        {
            m_Trace.Trace("S7DWDataset::WriteIeDataset()");
            bool readBack;
            int ret = IeWrite(macAddress, slot, index, datasetBuffer, out readBack, hWnd, dynMode, requestId, confirmId);
            resourceReadBack = !readBack;
            return ret;
        }
        public int WriteIeDataset(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, byte[] requestBuffer, uint ieFlags)
        {
            m_Trace.Trace("S7DWDataset::WriteIeDataset()");
            byte[] mac, data;
            int slot, index;
            bool readBack;
            return Overlay(requestBuffer, out mac, out slot, out index, out data) ? IeWrite(mac, slot, index, data, out readBack, hWnd, dynMode, requestId, confirmId) : 20754;
        }
    }
}
