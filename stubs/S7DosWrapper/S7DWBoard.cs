// Stand-in for the driver wrapper assembly: S7DWBoard, a communication board of the PG/PC
// (its log devices, the connections open on them and the board values in the parameter store).
using System;
using System.Collections.Generic;

namespace Siemens.Automation.OnlineAccess.S7DosWrapper
{
    public class S7DWBoard
    {
        private readonly S7DWTrace m_Trace = new S7DWTrace();
        private readonly S7DWResults m_Results = new S7DWResults();

        public S7DWBoard()
        {
        }

        public S7DWBoard(int boardIndex)
        {
            m_Trace.Trace("S7DWBoard::S7DWBoard()", boardIndex);
        }

        public S7DWResults Results { get { return m_Results; } }

        /// <summary>
        /// Restarts the board behind a known log device: the connections open on it are dropped.
        /// An unknown log device gives 20500.
        /// </summary>
        public int SilentRestart(string logDeviceName)
        {
            m_Trace.Trace("S7DWBoard::SilentRestart()");
            m_Results.Clear();
            List<S7DWConn> dropped;
            lock (S7DWPlant.Sync)
            {
                if (S7DWPlant.Section("LogDevices\\" + logDeviceName, false) == null)
                {
                    m_Results.WrongDeviceName = true;
                    return 20500;
                }
                dropped = S7DWPlant.Data.OpenConnections.FindAll(c => string.Equals(c.Device, logDeviceName, StringComparison.OrdinalIgnoreCase));
            }
            foreach (S7DWConn conn in dropped)
            {
                conn.Dispose();
            }
            return 0;
        }

        /// <summary>
        /// Reads item infoDetail of the list named unit of the board with that hardware id: 20500
        /// for no such board, NotImplemented for no such unit, ItemNotAvailable past the list's end.
        /// </summary>
        public int GetBoardInformation(string hardwareId, string unit, int infoDetail, ref string resultString)
        {
            m_Trace.Trace("S7DWBoard::GetBoardInformation()");
            m_Results.Clear();
            lock (S7DWPlant.Sync)
            {
                S7DWParamSection board = S7DWPlant.Children("Boards").Find(s => string.Equals(s.Get("HardwareId"), hardwareId, StringComparison.OrdinalIgnoreCase));
                if (board == null)
                {
                    m_Results.WrongDeviceName = true;
                    return 20500;
                }
                if (board.Get(unit) == null)
                {
                    m_Results.NotImplemented = true;
                    return 20484;
                }
                string item = board.Item(unit, infoDetail);
                if (item == null)
                {
                    m_Results.ItemNotAvailable = true;
                    return 20781;
                }
                resultString = item;
                return 0;
            }
        }

        /// <summary>
        /// Counts the connections open on that log device.
        /// </summary>
        public void SearchActiveConnection(string logDeviceName, ref int connectionCount)
        {
            m_Trace.Trace("S7DWBoard::SearchActiveConnection()");
            m_Results.Clear();
            lock (S7DWPlant.Sync)
            {
                connectionCount = S7DWPlant.Data.OpenConnections.FindAll(c => string.Equals(c.Device, logDeviceName, StringComparison.OrdinalIgnoreCase)).Count;
            }
        }
    }
}
