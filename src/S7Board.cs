/*
 * Holds a board wrapper (S7DWBoard) and offers three board-level calls on it: silent restart, a
 * board information query and a count of active connections. Each call checks its string arguments
 * before reaching the wrapper. The constructors choose the wrapper's board index. The settable
 * network properties are plain storage that none of the methods here read.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using Siemens.Automation.OnlineAccess.S7DosWrapper;
using Siemens.Automation.OnlineAccess.OnlineInterface;

namespace Siemens.Automation.OnlineAccess.S7SDDnet
{
    public class S7Board
    {
        private S7Trace m_Trace;
        private S7DWBoard m_S7DWBoard;

        public string LocalDevice { get; set; }
        public bool IsAutomaticPrivateAddressingActive { get; set; }
        public List<string> DhcpServerAddresses { get; set; }
        public bool IsDhcpEnabled { get; set; }
        public List<string> DnsAddresses { get; set; }
        public List<string> IpAddresses { get; set; }
        public List<string> SubNetMasks { get; set; }
        public string MacAddress { get; set; }

        public S7Board()
        {
            m_Trace = new S7Trace();
            m_S7DWBoard = new S7DWBoard();
        }

        /// <summary>
        /// Uses board index 1, while the parameterless constructor uses the wrapper's own default
        /// and leaves LocalDevice null.
        /// </summary>
        public S7Board(string LogDevice)
        {
            LocalDevice = LogDevice;
            m_Trace = new S7Trace();
            m_S7DWBoard = new S7DWBoard(1);
        }

        public S7Board(string LogDevice, Int32 boardIndex)
        {
            LocalDevice = LogDevice;
            m_Trace = new S7Trace();
            m_S7DWBoard = new S7DWBoard(boardIndex);
        }

        public Int32 SilentRestart (string logDeviceName)
        {
            m_Trace.Trace(">> S7Board::SilentRestart");
            // Either the method returns 20500 on an empty name, or this value is replaced by the
            // wrapper's result.
            Int32 retVal = 20484;
            if(logDeviceName == null || logDeviceName.Length == 0)
            {
                return 20500;
            }
            retVal = m_S7DWBoard.SilentRestart(logDeviceName);
            m_Trace.Trace(string.Format("<< S7Board::SilentRestart return={0}", retVal));
            return retVal; 
        }

        internal Int32 GetBoardInformation(string hardwareId, string unit, OamBoardInfoDetail infoDetail, ref string resultString)
        {
            m_Trace.Trace("S7Board::GetBoardInformation");
            Int32 retVal = 20484;

            if (hardwareId == null || hardwareId.Length == 0)
            {
                return 20500;
            }
            if (unit == null || unit.Length == 0)
            {
                return 20754;
            }

            // The enum's numeric value is what the wrapper receives.
            Int32 infodetail = (Int32)infoDetail;

            retVal = m_S7DWBoard.GetBoardInformation(hardwareId, unit, infodetail, ref resultString);
            if (m_S7DWBoard.Results.NotImplemented)
            {
                retVal = 20484;
            }
            // Checked after NotImplemented, so with both flags set the result is 20781.
            if (m_S7DWBoard.Results.ItemNotAvailable)
            {
                retVal = 20781;
            }

            return retVal;
        }

        public Int32 SearchActiveConection(string logDeviceName, ref Int32 connectionCount)
        {
            m_Trace.Trace("S7Board::SearchActiveConection");

            Int32 returnValue = 0;

            if (logDeviceName == null || logDeviceName.Length == 0)
            {
                return 20500;
            }

            // The count comes back only through connectionCount; the method itself returns 0
            // whenever the name is non-empty.
            m_S7DWBoard.SearchActiveConnection(logDeviceName, ref connectionCount);

            return returnValue;
        }
    }
}
