// Stand-in for the driver wrapper assembly: S7DWBoard.
// Works on the simulated plant (S7DWPlant) instead of real devices.
using System;
using System.Collections.Generic;
using System.Net;

namespace Siemens.Automation.OnlineAccess.S7DosWrapper
{
    public class S7DWBoard
    {
        public S7DWBoard()
        {
        }
        public S7DWBoard(int boardIndex)
        {
        }
        public S7DWResults Results { get; set; }
        public int SilentRestart(string logDeviceName)
        {
            return default;
        }
        public int GetBoardInformation(string hardwareId, string unit, int infoDetail, ref string resultString)
        {
            return default;
        }
        public void SearchActiveConnection(string logDeviceName, ref int connectionCount)
        {
        }
    }
}
