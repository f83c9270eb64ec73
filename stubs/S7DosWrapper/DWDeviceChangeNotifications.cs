// Stand-in for the driver wrapper assembly: DWDeviceChangeNotifications, hardware change
// notifications for devices plugged into or pulled from the plant's PG/PC (S7DWPlant.PlugDevice).
using System;
using System.Collections.Generic;

namespace Siemens.Automation.OnlineAccess.S7DosWrapper
{
    public class DWDeviceChangeNotifications
    {
        private readonly S7DWTrace m_Trace = new S7DWTrace();

        public DWDeviceChangeNotifications()
        {
        }

        /// <summary>
        /// Registers the window for WM_DEVICECHANGE of devices of the interface class guid.
        /// </summary>
        public int RegisterHardwareChanges(IntPtr hWnd, Guid guid)
        {
            m_Trace.Trace("DWDeviceChangeNotifications::RegisterHardwareChanges()");
            if (hWnd == IntPtr.Zero)
            {
                return 20754;
            }
            lock (S7DWPlant.Sync)
            {
                S7DWPlant.Data.DeviceWindows.Add(new KeyValuePair<Guid, IntPtr>(guid, hWnd));
            }
            return 0;
        }

        public void UnRegisterHardwareChanges(Guid guid)
        {
            m_Trace.Trace("DWDeviceChangeNotifications::UnRegisterHardwareChanges()");
            lock (S7DWPlant.Sync)
            {
                S7DWPlant.Data.DeviceWindows.RemoveAll(w => w.Key == guid);
            }
        }

        /// <summary>
        /// The reason (arrival 0x8000, removal 0x8004) and hardware instance id of the last change
        /// of that device; 276 for an unknown device handle.
        /// </summary>
        public int GetDeviceInfo(int deviceHndl, ref int changeEventReason, ref string hrdwInsId)
        {
            m_Trace.Trace("DWDeviceChangeNotifications::GetDeviceInfo()");
            lock (S7DWPlant.Sync)
            {
                S7DWDeviceChange change;
                if (!S7DWPlant.Data.DeviceChanges.TryGetValue(deviceHndl, out change))
                {
                    return S7DWPlant.ERROR_NOT_FOUND;
                }
                changeEventReason = change.Reason;
                hrdwInsId = change.HardwareInstanceId;
                return 0;
            }
        }
    }
}
