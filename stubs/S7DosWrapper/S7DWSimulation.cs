// Stand-in for the driver wrapper assembly: S7DWSimulation, switching the plant's stations into
// simulation and notifying the windows that asked for it.
using System;
using System.Collections.Generic;

namespace Siemens.Automation.OnlineAccess.S7DosWrapper
{
    public class S7DWSimulation
    {
        private readonly S7DWTrace m_Trace = new S7DWTrace();
        private readonly List<KeyValuePair<IntPtr, int>> m_Installed = new List<KeyValuePair<IntPtr, int>>();

        public S7DWSimulation()
        {
        }

        public IntPtr HWnd { get; set; }

        public void Dispose()
        {
            m_Trace.Trace("S7DWSimulation::Dispose()");
            KillMsgHandler();
        }

        /// <summary>
        /// Removes every notification this instance installed.
        /// </summary>
        public void KillMsgHandler()
        {
            m_Trace.Trace("S7DWSimulation::KillMsgHandler()");
            lock (S7DWPlant.Sync)
            {
                foreach (KeyValuePair<IntPtr, int> window in m_Installed)
                {
                    S7DWPlant.Data.SimulationWindows.Remove(window);
                }
                m_Installed.Clear();
            }
        }

        /// <summary>
        /// Returns 1 when the plant has a station to simulate (simulation is then on), 0 when
        /// it has none.
        /// </summary>
        public int SimulationOn()
        {
            m_Trace.Trace("S7DWSimulation::SimulationOn()");
            lock (S7DWPlant.Sync)
            {
                if (S7DWPlant.Data.Stations.Count == 0)
                {
                    return 0;
                }
            }
            S7DWPlant.SwitchSimulation(true);
            return 1;
        }

        public int SimulationOff()
        {
            m_Trace.Trace("S7DWSimulation::SimulationOff()");
            if (IsSimulationOn() == 1)
            {
                S7DWPlant.SwitchSimulation(false);
            }
            return 0;
        }

        public int IsSimulationOn()
        {
            m_Trace.Trace("S7DWSimulation::IsSimulationOn()");
            lock (S7DWPlant.Sync)
            {
                return S7DWPlant.Data.SimulationOn ? 1 : 0;
            }
        }

        /// <summary>
        /// Turns a running simulation off and returns 0; OA_ENODEVICE when none runs.
        /// </summary>
        public int SimulationOnOffCheck()
        {
            m_Trace.Trace("S7DWSimulation::SimulationOnOffCheck()");
            if (IsSimulationOn() == 0)
            {
                return (int) Error.OA_ENODEVICE;
            }
            return SimulationOff();
        }

        /// <summary>
        /// Registers the window: switching simulation on or off posts it simMsgId.
        /// </summary>
        public int InstallSimulationNotify(IntPtr hWnd, int simMsgId)
        {
            m_Trace.Trace("S7DWSimulation::InstallSimulationNotify()");
            if (hWnd == IntPtr.Zero)
            {
                return (int) Error.OA_EINVAL;
            }
            KeyValuePair<IntPtr, int> window = new KeyValuePair<IntPtr, int>(hWnd, simMsgId);
            lock (S7DWPlant.Sync)
            {
                S7DWPlant.Data.SimulationWindows.Add(window);
                m_Installed.Add(window);
            }
            return 0;
        }

        public int UninstallSimulationNotify(IntPtr hWnd, int simMsgId)
        {
            m_Trace.Trace("S7DWSimulation::UninstallSimulationNotify()");
            KeyValuePair<IntPtr, int> window = new KeyValuePair<IntPtr, int>(hWnd, simMsgId);
            lock (S7DWPlant.Sync)
            {
                m_Installed.Remove(window);
                return S7DWPlant.Data.SimulationWindows.Remove(window) ? 0 : (int) Error.OA_EINVAL;
            }
        }
    }
}
