// Stand-in for the driver wrapper assembly: S7DWVariable.
// Works on the simulated plant (S7DWPlant) instead of real devices: reads and writes the
// memory areas of the connected station and keeps its cyclic read contracts, whose timers
// read their items each cycle.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace Siemens.Automation.OnlineAccess.S7DosWrapper
{
    /// <summary>
    /// Request items are 12 bytes: 0x12 0x0A 0x10, transport size, count u16, DB number u16,
    /// area, bit address u24 (byte * 8 + bit). Read result per item: return code, transport
    /// size 0x04, length in bits u16, data, pad to even. Write request: the items, then per
    /// item 0x00, 0x04, length in bits u16, data, pad; write result: a return code per item.
    /// </summary>
    public class S7DWVariable
    {
        public const int ITEM_LENGTH = 12;
        public const int FUNCTION_READVAR = 4;
        public const int FUNCTION_WRITEVAR = 5;
        public const int FUNCTION_CYCLIC_CREATE = 40;
        public const int FUNCTION_CYCLIC_START = 41;
        public const int FUNCTION_CYCLIC_STOP = 42;
        public const int FUNCTION_CYCLIC_DELETE = 43;

        private readonly S7DWTrace m_Trace = new S7DWTrace();
        private readonly S7DWConn m_Conn;
        private readonly S7DWResults m_Results = new S7DWResults();

        public S7DWVariable()
        {
        }

        public S7DWVariable(S7DWConn conn)
        {
            m_Conn = conn;
        }

        public int ReadVariable(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, bool useSegmentation, byte[] requestBuffer, out byte[] resultBuffer, byte numberOfVariables)
        {
            m_Trace.Trace("S7DWVariable::ReadVariable()");
            m_Results.Clear();
            resultBuffer = null;
            S7DWStation station = S7DWStation.Of(m_Conn, m_Results);
            int ret = station == null ? 20480 : 0;
            if (ret == 0)
            {
                ret = ReadItems(station, requestBuffer, numberOfVariables, out resultBuffer);
            }
            return Done(ret, hWnd, dynMode, requestId, confirmId, FUNCTION_READVAR, resultBuffer);
        }

        public int WriteVariable(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, bool useSegmentation, byte[] requestBuffer, out byte[] resultBuffer, byte numberOfVariables)
        {
            m_Trace.Trace("S7DWVariable::WriteVariable()");
            m_Results.Clear();
            resultBuffer = null;
            S7DWStation station = S7DWStation.Of(m_Conn, m_Results);
            int ret = station == null ? 20480 : 0;
            if (ret != 0)
            {
                return ret;
            }
            Item[] items;
            if (!ParseItems(requestBuffer, numberOfVariables, out items))
            {
                return Invalid();
            }
            int pos = numberOfVariables * ITEM_LENGTH;
            byte[][] data = new byte[items.Length][];
            for (int i = 0; i < items.Length; i++)
            {
                if (requestBuffer.Length < pos + 4 + items[i].Bytes)
                {
                    return Invalid();
                }
                data[i] = new byte[items[i].Bytes];
                Array.Copy(requestBuffer, pos + 4, data[i], 0, data[i].Length);
                pos += 4 + data[i].Length + (data[i].Length & 1);
            }
            resultBuffer = new byte[items.Length];
            for (int i = 0; i < items.Length; i++)
            {
                resultBuffer[i] = station.WriteMemory(items[i].Area, items[i].Db, items[i].Offset, items[i].Bit, data[i]);
            }
            return Done(0, hWnd, dynMode, requestId, confirmId, FUNCTION_WRITEVAR, resultBuffer);
        }

        public int CyclicReadCreate(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, out int contractId, byte varNr, byte timeBase, byte multipleTime, byte[] requestBuffer, out byte[] resultBuffer, uint flags)
        {
            m_Trace.Trace("S7DWVariable::CyclicReadCreate()");
            m_Results.Clear();
            contractId = 0;
            resultBuffer = null;
            S7DWStation station = S7DWStation.Of(m_Conn, m_Results);
            int ret = station == null ? 20480 : 0;
            if (ret == 0)
            {
                ret = ReadItems(station, requestBuffer, varNr, out resultBuffer);
            }
            if (ret != 0)
            {
                return ret;
            }
            byte[] items = new byte[varNr * ITEM_LENGTH];
            Array.Copy(requestBuffer, items, items.Length);
            S7DWCyclicRead contract = new S7DWCyclicRead { Items = items, NumberOfItems = varNr, Running = (flags & 1) != 0, Window = hWnd, RequestId = requestId, ConfirmId = confirmId };
            // period = time base unit (0 = 100 ms, 1 = 1 s, 2 and above = 10 s) * multiple
            int period = new[] { 100, 1000, 10000 }[Math.Min((int) timeBase, 2)] * multipleTime;
            lock (S7DWPlant.Sync)
            {
                contractId = station.AddCyclicRead(contract);
                contract.Timer = new Timer(_ => Cycle(station, contract), null, period, period);
            }
            return Done(0, hWnd, dynMode, requestId, confirmId, FUNCTION_CYCLIC_CREATE, resultBuffer);
        }

        public int CyclicReadStart(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, ushort contractId)
        {
            m_Trace.Trace("S7DWVariable::CyclicReadStart()");
            return Contract(hWnd, dynMode, requestId, confirmId, contractId, FUNCTION_CYCLIC_START);
        }

        public int CyclicReadStop(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, ushort contractId)
        {
            m_Trace.Trace("S7DWVariable::CyclicReadStop()");
            return Contract(hWnd, dynMode, requestId, confirmId, contractId, FUNCTION_CYCLIC_STOP);
        }

        public int CyclicReadDelete(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, ushort contractId)
        {
            m_Trace.Trace("S7DWVariable::CyclicReadDelete()");
            return Contract(hWnd, dynMode, requestId, confirmId, contractId, FUNCTION_CYCLIC_DELETE);
        }

        /// <summary>
        /// Starts, stops or deletes a known contract; 20781 for an unknown id.
        /// </summary>
        private int Contract(IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, ushort contractId, int function)
        {
            m_Results.Clear();
            S7DWStation station = S7DWStation.Of(m_Conn, m_Results);
            int ret = station == null ? 20480 : 0;
            if (ret != 0)
            {
                return ret;
            }
            lock (S7DWPlant.Sync)
            {
                S7DWCyclicRead contract;
                if (!station.CyclicReads.TryGetValue(contractId, out contract))
                {
                    m_Results.ItemNotAvailable = true;
                    return 20781;
                }
                if (function == FUNCTION_CYCLIC_DELETE)
                {
                    station.CyclicReads.Remove(contractId);
                    contract.Timer.Dispose();
                }
                else
                {
                    contract.Running = function == FUNCTION_CYCLIC_START;
                }
            }
            return Done(0, hWnd, dynMode, requestId, confirmId, function, new byte[0]);
        }

        /// <summary>
        /// One cycle of a contract: while it is running, reads its items and delivers them as a
        /// mode-2 result under the create call's ids. Stops the timer once the contract is gone
        /// (deleted, or its station replaced by a plant reset).
        /// </summary>
        private void Cycle(S7DWStation station, S7DWCyclicRead contract)
        {
            lock (S7DWPlant.Sync)
            {
                if (S7DWPlant.FindStation(station.Address) != station || !station.CyclicReads.ContainsValue(contract))
                {
                    contract.Timer.Dispose();
                    return;
                }
                byte[] result;
                if (contract.Running && ReadItems(station, contract.Items, contract.NumberOfItems, out result) == 0)
                {
                    S7DWPlant.CompleteAsync(contract.Window, contract.RequestId, contract.ConfirmId, FUNCTION_CYCLIC_CREATE, result, (uint) result.Length);
                }
            }
        }

        private struct Item
        {
            public int Area, Db, Offset, Bit, Bytes;
        }

        /// <summary>
        /// Decodes count request items; false when the buffer does not hold them.
        /// </summary>
        private static bool ParseItems(byte[] request, int count, out Item[] items)
        {
            items = new Item[count];
            if (count == 0 || request == null || request.Length < count * ITEM_LENGTH)
            {
                return false;
            }
            for (int i = 0; i < count; i++)
            {
                int p = i * ITEM_LENGTH;
                if (request[p] != 0x12 || request[p + 1] != 0x0A || request[p + 2] != 0x10)
                {
                    return false;
                }
                int size;
                switch (request[p + 3])
                {
                    case 1: case 2: case 3: size = 1; break;
                    case 4: case 5: size = 2; break;
                    case 6: case 7: case 8: size = 4; break;
                    default: return false;
                }
                int address = (request[p + 9] << 16) | (request[p + 10] << 8) | request[p + 11];
                bool bit = request[p + 3] == 1;
                items[i] = new Item
                {
                    Area = request[p + 8],
                    Db = (request[p + 6] << 8) | request[p + 7],
                    Offset = address >> 3,
                    Bit = bit ? address & 7 : -1,
                    Bytes = bit ? 1 : size * ((request[p + 4] << 8) | request[p + 5])
                };
            }
            return true;
        }

        /// <summary>
        /// Reads the items of a request from the station's memory and builds the read result.
        /// </summary>
        private int ReadItems(S7DWStation station, byte[] request, int count, out byte[] result)
        {
            result = null;
            Item[] items;
            if (!ParseItems(request, count, out items))
            {
                return Invalid();
            }
            MemoryStream s = new MemoryStream();
            foreach (Item item in items)
            {
                byte[] data;
                byte code = station.ReadMemory(item.Area, item.Db, item.Offset, item.Bytes, item.Bit, out data);
                int bits = data == null ? 0 : (item.Bit >= 0 ? 1 : data.Length * 8);
                s.WriteByte(code);
                s.WriteByte((byte) (data == null ? 0x00 : 0x04));
                s.WriteByte((byte) (bits >> 8));
                s.WriteByte((byte) bits);
                if (data != null)
                {
                    s.Write(data, 0, data.Length);
                    if ((data.Length & 1) != 0)
                    {
                        s.WriteByte(0);
                    }
                }
            }
            result = s.ToArray();
            return 0;
        }

        private int Invalid()
        {
            m_Results.InvalidParameters = true;
            return 20754;
        }

        /// <summary>
        /// In dynamic mode 2 keeps the result under the request id and posts the confirmation.
        /// </summary>
        private static int Done(int ret, IntPtr hWnd, ushort dynMode, uint requestId, ushort confirmId, int function, byte[] result)
        {
            if (ret == 0 && dynMode == 2)
            {
                S7DWPlant.CompleteAsync(hWnd, requestId, confirmId, function, result, (uint) result.Length);
            }
            return ret;
        }
    }
}
