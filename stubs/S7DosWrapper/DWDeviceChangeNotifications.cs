// Stand-in for the driver wrapper assembly: DWDeviceChangeNotifications.
// Works on the simulated plant (S7DWPlant) instead of real devices.
using System;
using System.Collections.Generic;
using System.Net;

namespace Siemens.Automation.OnlineAccess.S7DosWrapper
{
    public class DWDeviceChangeNotifications
    {
        public DWDeviceChangeNotifications()
        {
        }
        public int RegisterHardwareChanges(IntPtr hWnd, Guid guid)
        {
            return default;
        }
        public void UnRegisterHardwareChanges(Guid guid)
        {
        }
        public int GetDeviceInfo(int deviceHndl, ref int changeEventReason, ref string hrdwInsId)
        {
            return default;
        }
    }
}
