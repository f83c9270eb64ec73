// Stand-in for the driver wrapper assembly: S7DWSimulation.
// Works on the simulated plant (S7DWPlant) instead of real devices.
using System;
using System.Collections.Generic;
using System.Net;

namespace Siemens.Automation.OnlineAccess.S7DosWrapper
{
    public class S7DWSimulation
    {
        public S7DWSimulation()
        {
        }
        public IntPtr HWnd { get; set; }
        public void Dispose()
        {
        }
        public void KillMsgHandler()
        {
        }
        public int SimulationOn()
        {
            return default;
        }
        public int SimulationOff()
        {
            return default;
        }
        public int IsSimulationOn()
        {
            return default;
        }
        public int SimulationOnOffCheck()
        {
            return default;
        }
        public int InstallSimulationNotify(IntPtr hWnd, int simMsgId)
        {
            return default;
        }
        public int UninstallSimulationNotify(IntPtr hWnd, int simMsgId)
        {
            return default;
        }
    }
}
