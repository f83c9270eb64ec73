// Stand-in for the driver wrapper assembly: S7DWDebug, the test contracts of the connected
// station. Works on the simulated plant (S7DWPlant) instead of real devices.
using System;

namespace Siemens.Automation.OnlineAccess.S7DosWrapper
{
    /// <summary>
    /// A contract is answered with its record (S7DWTestContract.Record); request lists are one
    /// contract number per byte.
    /// </summary>
    public class S7DWDebug
    {
        private readonly S7DWTrace m_Trace = new S7DWTrace();
        private readonly S7DWResults m_Results = new S7DWResults();
        private readonly S7DWConn m_Conn;

        public S7DWDebug()
        {
        }

        public S7DWDebug(S7DWConn conn)
        {
            m_Conn = conn;
        }

        /// <summary>
        /// Creates a contract under the lowest free request number (1..255).
        /// </summary>
        public int CreateTestContract(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, byte de2class, byte functionId, ref byte requestNumber, byte[] requestBuffer, ref byte[] resultBuffer)
        {
            m_Trace.Trace("S7DWDebug::CreateTestContract()");
            m_Results.Clear();
            S7DWStation station = S7DWStation.Of(m_Conn, m_Results);
            if (station == null)
            {
                return 20480;
            }
            if (requestBuffer == null || requestBuffer.Length == 0)
            {
                m_Results.InvalidParameters = true;
                return 20754;
            }
            S7DWTestContract contract;
            lock (S7DWPlant.Sync)
            {
                byte number = FreeNumber(station);
                if (number == 0)
                {
                    m_Results.NoLocalMemoryAvailable = true;
                    return 16416;
                }
                contract = new S7DWTestContract { Number = number, De2Class = de2class, FunctionId = functionId, Request = (byte[]) requestBuffer.Clone() };
                station.TestContracts[number] = contract;
            }
            requestNumber = contract.Number;
            return S7DWStation.Reply(m_Results, hWnd, dynMode, requestId, confirmId, contract.Record(), ref resultBuffer);
        }

        /// <summary>
        /// Deletes the contract whose request number is the low byte of the user-contract id; it
        /// is kept for RecreateContract.
        /// </summary>
        public int DeleteTestContract(IntPtr hWnd, uint userId)
        {
            m_Trace.Trace("S7DWDebug::DeleteTestContract()");
            m_Results.Clear();
            S7DWStation station = S7DWStation.Of(m_Conn, m_Results);
            if (station == null)
            {
                return 20480;
            }
            lock (S7DWPlant.Sync)
            {
                S7DWTestContract contract;
                if (!station.TestContracts.TryGetValue((byte) userId, out contract))
                {
                    m_Results.ItemNotAvailable = true;
                    return 20781;
                }
                station.TestContracts.Remove(contract.Number);
                station.DeletedTestContracts[contract.Number] = contract;
            }
            return 0;
        }

        /// <summary>
        /// Restores a contract deleted by user id, under its number or, when that is taken, the
        /// lowest free one (given back in contractRequestId).
        /// </summary>
        public int RecreateContract(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, ref byte contractRequestId, ref byte[] resultBuffer)
        {
            m_Trace.Trace("S7DWDebug::RecreateContract()");
            m_Results.Clear();
            S7DWStation station = S7DWStation.Of(m_Conn, m_Results);
            if (station == null)
            {
                return 20480;
            }
            S7DWTestContract contract;
            lock (S7DWPlant.Sync)
            {
                if (!station.DeletedTestContracts.TryGetValue(contractRequestId, out contract))
                {
                    m_Results.ItemNotAvailable = true;
                    return 20781;
                }
                if (station.TestContracts.ContainsKey(contract.Number))
                {
                    byte number = FreeNumber(station);
                    if (number == 0)
                    {
                        m_Results.NoLocalMemoryAvailable = true;
                        return 16416;
                    }
                    contract.Number = number;
                }
                station.DeletedTestContracts.Remove(contractRequestId);
                station.TestContracts[contract.Number] = contract;
            }
            contractRequestId = contract.Number;
            return S7DWStation.Reply(m_Results, hWnd, dynMode, requestId, confirmId, contract.Record(), ref resultBuffer);
        }

        /// <summary>
        /// Starts or stops the monitor cycles of the listed contracts.
        /// </summary>
        public int CpuManageTestContract(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, bool start, byte[] requests)
        {
            m_Trace.Trace("S7DWDebug::CpuManageTestContract()");
            return OnListed(hWnd, dynMode, requestId, confirmId, requests, start ? 1 : 0);
        }

        /// <summary>
        /// Deletes the listed contracts.
        /// </summary>
        public int CpuDeleteTestContract(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, byte[] requests)
        {
            m_Trace.Trace("S7DWDebug::CpuDeleteTestContract()");
            return OnListed(hWnd, dynMode, requestId, confirmId, requests, 2);
        }

        /// <summary>
        /// Lists the contracts as pairs (total number, request number); (0, 0) when there is none.
        /// </summary>
        public int DirAllTestContracts(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, ref byte[] resultBuffer)
        {
            m_Trace.Trace("S7DWDebug::DirAllTestContracts()");
            m_Results.Clear();
            S7DWStation station = S7DWStation.Of(m_Conn, m_Results);
            if (station == null)
            {
                return 20480;
            }
            byte[] result;
            lock (S7DWPlant.Sync)
            {
                result = new byte[Math.Max(2, 2 * station.TestContracts.Count)];
                int i = 0;
                foreach (byte number in station.TestContracts.Keys)
                {
                    result[i++] = (byte) station.TestContracts.Count;
                    result[i++] = number;
                }
            }
            return S7DWStation.Reply(m_Results, hWnd, dynMode, requestId, confirmId, result, ref resultBuffer);
        }

        /// <summary>
        /// Reads a contract (request type 1..6) as the request type followed by its record.
        /// </summary>
        public int ReadTestContract(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, byte requestType, byte contractRequestId, ref byte[] resultBuffer)
        {
            m_Trace.Trace("S7DWDebug::ReadTestContract()");
            m_Results.Clear();
            S7DWStation station = S7DWStation.Of(m_Conn, m_Results);
            if (station == null)
            {
                return 20480;
            }
            if (requestType < 1 || requestType > 6)
            {
                m_Results.InvalidParameters = true;
                return 20754;
            }
            byte[] record;
            lock (S7DWPlant.Sync)
            {
                S7DWTestContract contract;
                if (!station.TestContracts.TryGetValue(contractRequestId, out contract))
                {
                    m_Results.ItemNotAvailable = true;
                    return 20781;
                }
                record = contract.Record();
            }
            byte[] result = new byte[record.Length + 1];
            result[0] = requestType;
            Array.Copy(record, 0, result, 1, record.Length);
            return S7DWStation.Reply(m_Results, hWnd, dynMode, requestId, confirmId, result, ref resultBuffer);
        }

        private static byte FreeNumber(S7DWStation station)
        {
            for (int number = 1; number < 256; number++)
            {
                if (!station.TestContracts.ContainsKey((byte) number))
                {
                    return (byte) number;
                }
            }
            return 0;
        }

        /// <summary>
        /// Stops (0), starts (1) or deletes (2) the listed contracts; nothing changes when one of
        /// them is unknown.
        /// </summary>
        private int OnListed(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, byte[] requests, int action)
        {
            m_Results.Clear();
            S7DWStation station = S7DWStation.Of(m_Conn, m_Results);
            if (station == null)
            {
                return 20480;
            }
            if (requests == null || requests.Length == 0)
            {
                m_Results.InvalidParameters = true;
                return 20754;
            }
            lock (S7DWPlant.Sync)
            {
                foreach (byte number in requests)
                {
                    if (!station.TestContracts.ContainsKey(number))
                    {
                        m_Results.ItemNotAvailable = true;
                        return 20781;
                    }
                }
                foreach (byte number in requests)
                {
                    if (action == 2)
                    {
                        station.TestContracts.Remove(number);
                    }
                    else
                    {
                        station.TestContracts[number].Running = action == 1;
                    }
                }
            }
            byte[] none = null;
            return S7DWStation.Reply(m_Results, hWnd, dynMode, requestId, confirmId, new byte[0], ref none);
        }
    }
}
