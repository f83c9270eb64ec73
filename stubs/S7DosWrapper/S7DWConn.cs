// Stand-in for the driver wrapper assembly: a connection to a station of the simulated plant
// (open, close, system state list, asynchronous results). The connection services are in
// S7DWConn.Services.cs.
using System;
using System.Collections.Generic;
using System.Text;

namespace Siemens.Automation.OnlineAccess.S7DosWrapper
{
    public partial class S7DWConn
    {
        public const int FUNCTION_READSZL = 14;
        public const int FUNCTION_OPEN = 28;
        public const int FUNCTION_CLOSE = 30;
        public const int ERROR_NO_STATION = 0x8104;
        public const int ERROR_UNKNOWN_SZL = 0x8106;

        private readonly S7DWResults m_Results = new S7DWResults();
        private S7DWStation m_Station;
        private readonly S7DWTrace m_Trace = new S7DWTrace();

        public S7DWConn(string localDevice)
        {
            Device = localDevice;
            PduSize = 240;
        }

        public S7DWResults Results { get { return m_Results; } }
        public S7DWAddress NodeAddress { get; set; }
        public S7DWAddress DSGWNodeAddr { get; set; }
        public bool IsLegitimated { get; set; }
        public string Device { get; set; }
        public IntPtr Hs7dosPtr { get; set; }
        public IntPtr HWnd { get; set; }
        public byte LastStateOrg { get; set; }
        public bool NoMsgHandler { get; set; }
        public int ConnectionHandle { get; private set; }
        public int RequestId { get; set; }
        public int StateWatchRequestID { get; set; }
        public ushort PduSize { get; private set; }

        /// <summary>
        /// The station this connection is open to; null while closed.
        /// </summary>
        public S7DWStation Station { get { return m_Station; } }

        /// <summary>
        /// Opens the connection to the station at NodeAddress.RemStationAddress.
        /// </summary>
        public int Open(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, uint openMode, byte[] resultBuffer, ref uint errorIndex)
        {
            m_Trace.Trace("S7DWConn::Open()");
            m_Results.Clear();
            HWnd = hWnd;
            if (string.IsNullOrEmpty(Device))
            {
                m_Results.WrongDeviceName = true;
                return 20500;
            }
            if (NodeAddress == null || NodeAddress.RemStationAddress == null)
            {
                m_Results.InvalidParameters = true;
                return 20755;
            }
            S7DWStation station = S7DWPlant.FindStation(NodeAddress.RemStationAddress);
            // A routed address also needs its first router, and a dataset gateway its station.
            bool routeMissing = NodeAddress.FirstRouterAddress != null && S7DWPlant.FindStation(NodeAddress.FirstRouterAddress) == null;
            bool gatewayMissing = DSGWNodeAddr != null && S7DWPlant.FindStation(DSGWNodeAddr.RemStationAddress) == null;
            if (station == null || routeMissing || gatewayMissing)
            {
                return ERROR_NO_STATION;
            }
            lock (S7DWPlant.Sync)
            {
                m_Station = station;
                ConnectionHandle = S7DWPlant.Data.NextHandle++;
                Hs7dosPtr = (IntPtr) ConnectionHandle;
                if (!S7DWPlant.Data.OpenConnections.Contains(this))
                {
                    S7DWPlant.Data.OpenConnections.Add(this);
                }
            }
            if (dynMode == 2)
            {
                S7DWPlant.CompleteAsync(hWnd, requestId, confirmId, FUNCTION_OPEN, new byte[0], 0);
            }
            return 0;
        }

        public int Close(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, bool noMsgHandler, out bool deleteAllBlockRef, out bool unregisterMessageHandler)
        {
            m_Trace.Trace("S7DWConn::Close()");
            m_Results.Clear();
            deleteAllBlockRef = false;
            unregisterMessageHandler = false;
            if (m_Station == null)
            {
                m_Results.NoConnection = true;
                return 20480;
            }
            lock (S7DWPlant.Sync)
            {
                S7DWPlant.Data.OpenConnections.Remove(this);
                m_Station = null;
                Hs7dosPtr = IntPtr.Zero;
                ConnectionHandle = 0;
                m_GivenPassword = null;
            }
            deleteAllBlockRef = true;
            unregisterMessageHandler = !noMsgHandler;
            if (dynMode == 2)
            {
                S7DWPlant.CompleteAsync(hWnd, requestId, confirmId, FUNCTION_CLOSE, new byte[0], 0);
            }
            return 0;
        }

        public void Dispose()
        {
            m_Trace.Trace("S7DWConn::Dispose()");
            lock (S7DWPlant.Sync)
            {
                S7DWPlant.Data.OpenConnections.Remove(this);
                m_Station = null;
                Hs7dosPtr = IntPtr.Zero;
            }
        }

        public void KillMessageHandler()
        {
            m_Trace.Trace("S7DWConn::KillMessageHandler()");
            HWnd = IntPtr.Zero;
        }

        public void SetLegitimation(int openRetVal)
        {
            m_Trace.Trace("S7DWConn::SetLegitimation()", openRetVal);
            IsLegitimated = openRetVal == 0 && m_Station != null && m_Station.Password == null;
        }

        /// <summary>
        /// The DP subnet of the station behind this connection.
        /// </summary>
        public int DptSubnet { get { return m_Station == null ? 0 : m_Station.DptSubnet; } }
        public int DptErrorCode2 { get { return m_Station == null ? 0 : m_Station.DptErrorCode2; } }

        public int ReadSzl(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, ushort id, ushort index, ref byte[] resultBuffer, ref long readBytes)
        {
            m_Trace.Trace("S7DWConn::ReadSzl()");
            m_Results.Clear();
            byte[] record;
            int ret = BuildSzl(id, index, out record);
            if (ret != 0)
            {
                return ret;
            }
            if (dynMode == 2)
            {
                S7DWPlant.CompleteAsync(hWnd, requestId, confirmId, FUNCTION_READSZL, record, (uint) record.Length);
                return 0;
            }
            if (resultBuffer == null || resultBuffer.Length < record.Length)
            {
                m_Results.ResultBufferTooSmall = true;
                return 20501;
            }
            Array.Copy(record, resultBuffer, record.Length);
            readBytes = record.Length;
            return 0;
        }

        public int ReadSzlObject(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, int id, int index, ref byte[] resultBuffer)
        {
            m_Trace.Trace("S7DWConn::ReadSzlObject()");
            long readBytes = 0;
            if (resultBuffer == null || resultBuffer.Length == 0)
            {
                resultBuffer = new byte[0x200];
            }
            return ReadSzl(hWnd, dynMode, requestId, confirmId, (ushort) id, (ushort) index, ref resultBuffer, ref readBytes);
        }

        /// <summary>
        /// Builds a system state list record: id u16, index u16, record length u16, record
        /// count u16, then the record (all big-endian).
        /// </summary>
        private int BuildSzl(ushort id, ushort index, out byte[] record)
        {
            record = null;
            S7DWStation station = m_Station;
            if (station == null)
            {
                m_Results.NoConnection = true;
                return 20480;
            }
            byte[] data;
            switch (id)
            {
                case 0x424:
                    data = new byte[20];
                    data[0] = 0x43;
                    data[1] = 0x02;
                    data[2] = 0xFF;
                    data[3] = (byte) (0x50 | station.OperatingState);
                    break;
                case 0x132:
                    data = new byte[40];
                    data[0] = (byte) (index >> 8);
                    data[1] = (byte) index;
                    bool locked = !PasswordAccepted(station);
                    data[4] = (byte) (locked ? 1 : 0);
                    data[5] = (byte) (locked ? 1 : 0);
                    break;
                case 0x11:
                case 0x1C:
                    data = new byte[34];
                    data[0] = (byte) (index >> 8);
                    data[1] = (byte) index;
                    Encoding.ASCII.GetBytes(station.Address.Key, 0, Math.Min(station.Address.Key.Length, 32), data, 2);
                    break;
                default:
                    return ERROR_UNKNOWN_SZL;
            }
            record = new byte[8 + data.Length];
            record[0] = (byte) (id >> 8);
            record[1] = (byte) id;
            record[2] = (byte) (index >> 8);
            record[3] = (byte) index;
            record[4] = (byte) (data.Length >> 8);
            record[5] = (byte) data.Length;
            record[7] = 1;
            Array.Copy(data, 0, record, 8, data.Length);
            return 0;
        }

        public int GetAsyncResult(IntPtr hWnd, uint requestId, ref int functionType, ref ushort plcRequestId, ref byte[] resultBuffer, ref uint readBytes)
        {
            m_Trace.Trace("S7DWConn::GetAsyncResult()");
            m_Results.Clear();
            S7DWAsyncResult result = S7DWPlant.TakeAsyncResult(requestId);
            if (result == null)
            {
                return -1;
            }
            functionType = result.FunctionType;
            plcRequestId = (ushort) requestId;
            readBytes = result.Count;
            if (result.Result != null && result.Result.Length > 0)
            {
                if (resultBuffer == null || resultBuffer.Length < result.Result.Length)
                {
                    resultBuffer = new byte[result.Result.Length];
                }
                Array.Copy(result.Result, resultBuffer, result.Result.Length);
            }
            return 0;
        }

        public int AbortAsyncRequest(IntPtr hWnd, uint requestId, ref int operationId, ref ushort plcRequestId, ref uint readBytes)
        {
            m_Trace.Trace("S7DWConn::AbortAsyncRequest()");
            m_Results.Clear();
            S7DWAsyncResult result = S7DWPlant.TakeAsyncResult(requestId);
            if (result == null)
            {
                return -1;
            }
            operationId = result.FunctionType;
            plcRequestId = (ushort) requestId;
            readBytes = 0;
            return 0;
        }
    }
}
